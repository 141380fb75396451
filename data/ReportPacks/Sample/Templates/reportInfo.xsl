<?xml version="1.0" encoding="utf-8"?>
<!-- A report's page, over the pack's pluginConfig.xml; a custom report shows its own name and description. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:param name="pluginId" />
  <xsl:param name="customReportName" />
  <xsl:param name="customReportDescription" />
  <xsl:template match="/">
    <xsl:variable name="tool" select="Configuration/ToolsTree/tool[@id=$pluginId]" />
    <html>
      <head><title><xsl:value-of select="$tool/@name" /></title></head>
      <body>
        <xsl:choose>
          <xsl:when test="$customReportName != ''">
            <h1><xsl:value-of select="$customReportName" /></h1>
            <p id="description"><xsl:value-of select="$customReportDescription" /></p>
            <p>Based on: <a href="http://link_id_{$pluginId}"><xsl:value-of select="$tool/@name" /></a></p>
          </xsl:when>
          <xsl:otherwise>
            <h1><xsl:value-of select="$tool/@name" /></h1>
            <p id="description"><xsl:value-of select="$tool/@description" /></p>
          </xsl:otherwise>
        </xsl:choose>
        <p>Category: <a href="http://link_id_{$tool/@parentId}"><xsl:value-of select="document('../Data/pluginFramework.xml')//tool[@id=$tool/@parentId]/@name" /></a></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
