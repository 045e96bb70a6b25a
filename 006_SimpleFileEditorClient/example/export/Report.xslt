<?xml version="1.0" encoding="utf-8"?>
<!-- Batch report: the index lines as an HTML table. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:param name="IndexFile"/>
  <xsl:template match="/EXPORT">
    <html><body>
      <h1>Batch report: <xsl:value-of select="$IndexFile"/></h1>
      <p><xsl:value-of select="count(DOCUMENT)"/> document(s)</p>
      <table border="1">
        <xsl:for-each select="DOCUMENT">
          <tr><xsl:for-each select="FIELD"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
        </xsl:for-each>
      </table>
    </body></html>
  </xsl:template>
</xsl:stylesheet>
