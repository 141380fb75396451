<?xml version="1.0" encoding="utf-8"?>
<!-- An options page: the texts all come from the parameters. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:param name="PageTitle" />
  <xsl:param name="ProductName" />
  <xsl:param name="CopyrightString" />
  <xsl:param name="Info1" />
  <xsl:param name="Info2" />
  <xsl:param name="Info3" />
  <xsl:param name="FootNote" />
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="$PageTitle" /></title></head>
      <body>
        <h2><xsl:value-of select="$ProductName" /></h2>
        <h1><xsl:value-of select="$PageTitle" /></h1>
        <p id="Info1"><xsl:value-of select="$Info1" /></p>
        <p id="Info2"><xsl:value-of select="$Info2" /></p>
        <p id="Info3"><xsl:value-of select="$Info3" /></p>
        <p id="FootNote"><i><xsl:value-of select="$FootNote" /></i></p>
        <p id="Copyright"><small><xsl:value-of select="$CopyrightString" /></small></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
