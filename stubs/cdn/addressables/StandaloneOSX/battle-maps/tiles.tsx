<?xml version="1.0" encoding="UTF-8"?>
<!-- Part of the stand-in for the launcher's remote CDN. -->
<tileset name="tiles" tilewidth="32" tileheight="32" tilecount="2" columns="2">
 <tile id="0">
  <properties>
   <property name="walkable" type="int" value="1"/>
   <property name="kind" type="string" value="grass"/>
  </properties>
 </tile>
 <tile id="1">
  <properties>
   <property name="walkable" type="int" value="0"/>
   <property name="kind" type="string" value="rock"/>
  </properties>
 </tile>
</tileset>
