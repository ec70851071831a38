<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.WebForm1" %>
<html>
<head><title>导入科技信息文件</title></head>
<body>
<form runat="server">
</form>
</body>
</html>
