<?xml version="1.0" encoding="UTF-8"?>
<xsl:stylesheet xmlns:n1="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2" extension-element-prefixes="math str et ext" exclude-result-prefixes="ds" xmlns:msxsl="urn:schemas-microsoft-com:xslt" xmlns:str="http://exslt.org/strings" xmlns:date="http://exslt.org/dates-and-times" xmlns:et="http://tempuri.org/et" xmlns:math="http://exslt.org/math" xmlns:ext="http://exslt.org/common" xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" xmlns:ds="http://www.w3.org/2000/09/xmldsig#" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" version="1.0">
  <!-- The general invoice view: used when a document's own stylesheet can't be rendered. -->
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=UTF-8"/>
        <title>e-Fatura</title>
      </head>
      <body>
        <xsl:for-each select="n1:Invoice">
          <h1>e-Fatura</h1>
          <table border="1">
            <tr><td>Fatura No</td><td><xsl:value-of select="cbc:ID"/></td></tr>
            <tr><td>Senaryo</td><td><xsl:value-of select="cbc:ProfileID"/></td></tr>
            <tr><td>Fatura Tipi</td><td><xsl:value-of select="cbc:InvoiceTypeCode"/></td></tr>
            <tr><td>Fatura Tarihi</td><td><xsl:value-of select="cbc:IssueDate"/></td></tr>
            <tr><td>ETTN</td><td><xsl:value-of select="cbc:UUID"/></td></tr>
          </table>
          <xsl:apply-templates select="cac:AccountingSupplierParty/cac:Party"><xsl:with-param name="role">Satıcı</xsl:with-param></xsl:apply-templates>
          <xsl:apply-templates select="cac:AccountingCustomerParty/cac:Party"><xsl:with-param name="role">Alıcı</xsl:with-param></xsl:apply-templates>
          <table border="1">
            <tr><th>Sıra No</th><th>Mal Hizmet</th><th>Miktar</th><th>Birim Fiyat</th><th>KDV Tutarı</th><th>Mal Hizmet Tutarı</th></tr>
            <xsl:for-each select="cac:InvoiceLine">
              <tr>
                <td><xsl:value-of select="cbc:ID"/></td>
                <td><xsl:value-of select="cac:Item/cbc:Name"/></td>
                <td><xsl:value-of select="concat(cbc:InvoicedQuantity, ' ', cbc:InvoicedQuantity/@unitCode)"/></td>
                <td><xsl:value-of select="format-number(cac:Price/cbc:PriceAmount, '#,##0.00')"/></td>
                <td><xsl:value-of select="format-number(cac:TaxTotal/cbc:TaxAmount, '#,##0.00')"/></td>
                <td><xsl:value-of select="format-number(cbc:LineExtensionAmount, '#,##0.00')"/></td>
              </tr>
            </xsl:for-each>
          </table>
          <table border="1">
            <tr><td>Mal Hizmet Toplam Tutarı</td><td><xsl:value-of select="format-number(cac:LegalMonetaryTotal/cbc:LineExtensionAmount, '#,##0.00')"/></td></tr>
            <tr><td>Hesaplanan KDV</td><td><xsl:value-of select="format-number(cac:TaxTotal/cbc:TaxAmount, '#,##0.00')"/></td></tr>
            <tr><td>Vergiler Dahil Toplam Tutar</td><td><xsl:value-of select="format-number(cac:LegalMonetaryTotal/cbc:TaxInclusiveAmount, '#,##0.00')"/></td></tr>
            <tr><td>Ödenecek Tutar</td><td><xsl:value-of select="concat(format-number(cac:LegalMonetaryTotal/cbc:PayableAmount, '#,##0.00'), ' ', cac:LegalMonetaryTotal/cbc:PayableAmount/@currencyID)"/></td></tr>
          </table>
          <xsl:for-each select="cbc:Note">
            <p><xsl:for-each select="str:tokenize(string(.), '&#10;')"><xsl:value-of select="."/><br/></xsl:for-each></p>
          </xsl:for-each>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="cac:Party">
    <xsl:param name="role"/>
    <table border="1">
      <tr><td><xsl:value-of select="$role"/></td><td><xsl:value-of select="cac:PartyName/cbc:Name"/></td></tr>
      <tr><td>VKN/TCKN</td><td><xsl:value-of select="cac:PartyIdentification/cbc:ID[@schemeID='VKN' or @schemeID='TCKN']"/></td></tr>
      <tr><td>Adres</td><td><xsl:value-of select="concat(cac:PostalAddress/cbc:StreetName, ' ', cac:PostalAddress/cbc:CitySubdivisionName, ' / ', cac:PostalAddress/cbc:CityName)"/></td></tr>
      <tr><td>Vergi Dairesi</td><td><xsl:value-of select="cac:PartyTaxScheme/cac:TaxScheme/cbc:Name"/></td></tr>
    </table>
  </xsl:template>
</xsl:stylesheet>
