<?xml version="1.0" encoding="UTF-8"?>
<!-- Schematron rules compiled to XSLT: every failed assertion is written as #AssertionFail:begin#...#end#. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:n1="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2" xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2">
  <xsl:output method="text" encoding="UTF-8"/>
  <xsl:template match="/">
    <xsl:if test="not(n1:Invoice)">#AssertionFail:begin#Belge bir UBL-TR faturası değildir.#end#</xsl:if>
    <xsl:for-each select="n1:Invoice">
      <xsl:if test="string-length(cbc:UUID) != 36">#AssertionFail:begin#UUID (ETTN) 36 karakter olmalıdır.#end#</xsl:if>
      <xsl:if test="cbc:CustomizationID != 'TR1.2'">#AssertionFail:begin#CustomizationID TR1.2 olmalıdır.#end#</xsl:if>
      <xsl:if test="count(cac:InvoiceLine) != cbc:LineCountNumeric">#AssertionFail:begin#LineCountNumeric fatura satırı sayısına eşit olmalıdır.#end#</xsl:if>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
