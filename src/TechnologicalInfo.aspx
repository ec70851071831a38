<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.TechnologicalInfo" %>
<html>
<head><title>科技信息</title></head>
<body>
<form runat="server">
<table>
<tr><td>问题：</td><td><asp:Label ID="lblQuestion" runat="server" /></td></tr>
<tr><td>答案：</td><td><asp:Label ID="lblAnswer" runat="server" /></td></tr>
<tr><td>适用地区：</td><td><asp:Label ID="lblInfo_Adaptation" runat="server" /></td></tr>
<tr><td>发布时间：</td><td><asp:Label ID="lblLoad_Date" runat="server" /></td></tr>
<tr><td>行业分类：</td><td><asp:Label ID="lblInfo_Group" runat="server" /> / <asp:Label ID="lblInfo_Sort" runat="server" /> / <asp:Label ID="lblInfo_Division" runat="server" /> / <asp:Label ID="lblInfo_Section" runat="server" /> / <asp:Label ID="lblInfo_Unit" runat="server" /> / <asp:Label ID="lblOperation_Phase" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
