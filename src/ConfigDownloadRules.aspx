<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.ConfigDownloadRules" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>下载设置</title></head>
<body>
<form runat="server">
<table>
<tr><td><asp:Label ID="Label1" runat="server">下载间隔（天）：</asp:Label></td><td><asp:TextBox ID="txtSpan" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label6" runat="server">下载时间：</asp:Label></td><td><asp:TextBox ID="txtDownloadTime" runat="server" /> <asp:Label ID="lable" runat="server">00:00:00（小时:分钟:秒）</asp:Label></td></tr>
<tr><td><asp:Label ID="Label2" runat="server">三电合一用户名：</asp:Label></td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label3" runat="server">三电合一密码：</asp:Label></td><td><asp:TextBox ID="txtPassword" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label7" runat="server">价格信息保留（月）：</asp:Label></td><td><asp:TextBox ID="tbxHoldPriceMonth" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label8" runat="server">供求信息保留（月）：</asp:Label></td><td><asp:TextBox ID="tbxHoldGongQiuMonth" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label4" runat="server">上次下载：</asp:Label></td><td><asp:Label ID="lblLastDownload" runat="server" /></td></tr>
<tr><td><asp:Label ID="Label5" runat="server">状态：</asp:Label></td><td><asp:Label ID="lblstate" runat="server" /></td></tr>
</table>
<asp:Button ID="btnSave" runat="server" Text="保存" />
<asp:Button ID="btnDown" runat="server" Text="立即下载" />
<asp:Button ID="btnGetState" runat="server" Text="刷新状态" />
<asp:Label ID="Label9" runat="server" />
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
