<?xml version="1.0" encoding="UTF-8"?>
<!-- A document's own view, as integrators embed them: calls EXSLT strings and math. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:n1="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2" xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" xmlns:str="http://exslt.org/strings" xmlns:math="http://exslt.org/math" exclude-result-prefixes="n1 cac cbc str math">
  <xsl:output method="html" encoding="UTF-8"/>
  <xsl:template match="/">
    <html>
      <head><title>Fatura</title></head>
      <body>
        <xsl:for-each select="n1:Invoice">
          <h1 id="number"><xsl:value-of select="str:replace(cbc:ID, 'GIB', 'GIB-')"/></h1>
          <p id="customer"><xsl:value-of select="cac:AccountingCustomerParty/cac:Party/cac:PartyName/cbc:Name"/></p>
          <p id="largest-line"><xsl:value-of select="math:max(cac:InvoiceLine/cbc:LineExtensionAmount)"/></p>
          <p id="payable"><xsl:value-of select="cac:LegalMonetaryTotal/cbc:PayableAmount"/></p>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
