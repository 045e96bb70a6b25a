<?xml version="1.0" encoding="utf-8"?>
<!-- Export to Contentverse: one import document per index line, its fields as indices and its image as the file. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:template match="/EXPORT">
    <IMPORT>
      <xsl:for-each select="DOCUMENT">
        <DOCUMENT>
          <xsl:for-each select="FIELD[@type != 'File']">
            <INDEX name="{@name}"><xsl:value-of select="."/></INDEX>
          </xsl:for-each>
          <xsl:for-each select="FILE"><FILE><xsl:value-of select="."/></FILE></xsl:for-each>
        </DOCUMENT>
      </xsl:for-each>
    </IMPORT>
  </xsl:template>
</xsl:stylesheet>
