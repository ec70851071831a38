<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.Message" %>
<html>
<head><title>提示</title></head>
<body>
<form runat="server">
<asp:Image ID="Image1" runat="server" />
<asp:Label ID="lblMessage" runat="server" />
</form>
</body>
</html>
