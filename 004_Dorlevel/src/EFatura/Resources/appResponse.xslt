<?xml version="1.0" encoding="UTF-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:ar="urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2" xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2" exclude-result-prefixes="ar cac cbc">
  <!-- The view of an application response: who answers, which document, and the answer. -->
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>
  <xsl:template match="/ar:ApplicationResponse">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=UTF-8"/>
        <title>Uygulama Yanıtı</title>
      </head>
      <body>
        <h1>Uygulama Yanıtı</h1>
        <table border="1">
          <tr><td>Yanıt No</td><td><xsl:value-of select="cbc:ID"/></td></tr>
          <tr><td>ETTN</td><td><xsl:value-of select="cbc:UUID"/></td></tr>
          <tr><td>Tarih</td><td><xsl:value-of select="cbc:IssueDate"/></td></tr>
          <tr><td>Gönderen</td><td><xsl:value-of select="cac:SenderParty/cac:PartyName/cbc:Name"/> (<xsl:value-of select="cac:SenderParty/cac:PartyIdentification/cbc:ID"/>)</td></tr>
          <tr><td>Alıcı</td><td><xsl:value-of select="cac:ReceiverParty/cac:PartyName/cbc:Name"/> (<xsl:value-of select="cac:ReceiverParty/cac:PartyIdentification/cbc:ID"/>)</td></tr>
        </table>
        <table border="1">
          <tr><th>Belge</th><th>Yanıt</th><th>Açıklama</th></tr>
          <xsl:for-each select="cac:DocumentResponse">
            <tr>
              <td><xsl:value-of select="cac:DocumentReference/cbc:ID"/></td>
              <td><xsl:value-of select="cac:Response/cbc:ResponseCode"/></td>
              <td><xsl:value-of select="cac:Response/cbc:Description"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
