<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:fs="urn:fs_common">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="package" select="'none'"/>
  <xsl:template match="/table">
    <xsl:value-of select="fs:Format('package {0};&#10;public class {1} {&#10;', $package, fs:Proper(@name), '', '', '', '', '', '', '', '')"/>
    <xsl:for-each select="column">
      <xsl:value-of select="fs:Format('  {0} {1};&#10;', fs:GetTypeText(@type, @size), fs:GetLocalName(@name), '', '', '', '', '', '', '', '')"/>
    </xsl:for-each>
    <xsl:text>}&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
