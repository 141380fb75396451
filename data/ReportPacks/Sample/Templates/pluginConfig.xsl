<?xml version="1.0" encoding="utf-8"?>
<!-- A category's page: links to its subcategories and reports. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:param name="PluginId" />
  <xsl:template match="/">
    <html>
      <head><title>Reports</title></head>
      <body>
        <h1>Reports</h1>
        <ul>
          <xsl:for-each select="Configuration/ToolsTree/tool[@parentId=$PluginId]">
            <li><a href="http://link_id_{@id}"><xsl:value-of select="@name" /></a> - <xsl:value-of select="@description" /></li>
          </xsl:for-each>
        </ul>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
