<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.PriceChart" %>
<%@ Register TagPrefix="vs" Namespace="ViewStat" Assembly="Host" %>
<html>
<head><title>价格图表</title></head>
<body>
<form runat="server">
<h3><asp:Label ID="lblTitle" runat="server" /></h3>
<vs:Stat ID="Stat1" runat="server" />
</form>
</body>
</html>
