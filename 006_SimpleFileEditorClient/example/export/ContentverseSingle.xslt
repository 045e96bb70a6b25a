<?xml version="1.0" encoding="utf-8"?>
<!-- Export to Contentverse as a single file: one import document with the first line's indices and every image as a page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:template match="/EXPORT">
    <IMPORT>
      <DOCUMENT>
        <xsl:for-each select="DOCUMENT[1]/FIELD[@type != 'File']">
          <INDEX name="{@name}"><xsl:value-of select="."/></INDEX>
        </xsl:for-each>
        <xsl:for-each select="DOCUMENT/FILE"><FILE><xsl:value-of select="."/></FILE></xsl:for-each>
      </DOCUMENT>
    </IMPORT>
  </xsl:template>
</xsl:stylesheet>
