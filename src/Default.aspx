<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down._Default" %>
<html>
<head><title>三电合一信息下载</title></head>
<body>
<form runat="server">
<iframe name="menu" src="Menu.aspx" width="20%" height="600"></iframe>
<iframe name="main" src="Welcome.aspx" width="78%" height="600"></iframe>
</form>
</body>
</html>
