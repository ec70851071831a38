<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.Welcome" %>
<html>
<head><title>欢迎</title></head>
<body>
<form runat="server">
<asp:Label ID="Label1" runat="server">欢迎使用三电合一信息下载系统。</asp:Label>
</form>
</body>
</html>
