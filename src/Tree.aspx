<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.Tree" %>
<%@ Register TagPrefix="ie" Namespace="Microsoft.Web.UI.WebControls" Assembly="Host" %>
<html>
<head><title>科技信息查询</title></head>
<body>
<form runat="server">
<asp:Panel ID="Place" runat="server">
	<ie:TreeView ID="ClassTree" runat="server" />
	范围：<asp:DropDownList ID="ddlArea" runat="server" /><asp:Button ID="btnAdd" runat="server" Text="添加范围" />
	省份：<asp:DropDownList ID="ddlProvince" runat="server" /><asp:Button ID="btnAddPri" runat="server" Text="添加省份" /><br />
	<asp:ListBox ID="lbList" runat="server" SelectionMode="Multiple" />
	<asp:Button ID="btnDelete" runat="server" Text="删除" /><asp:Button ID="btnClean" runat="server" Text="清空" /><br />
	日期：<asp:TextBox ID="txtStartDate" runat="server" /> 到 <asp:TextBox ID="txtEndDate" runat="server" />
	<asp:Button ID="btnSearch" runat="server" Text="查询" />
</asp:Panel>
<asp:DataGrid ID="dgInfo" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="10">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:HyperLinkColumn DataTextField="Question" HeaderText="问题" NavigateUrl="#" />
		<asp:BoundColumn DataField="Load_Date" HeaderText="时间" />
		<asp:BoundColumn DataField="Info_ID" HeaderText="编号" />
		<asp:BoundColumn DataField="Voice_Service_Number" HeaderText="语音号" />
	</Columns>
</asp:DataGrid>
<asp:Panel ID="Foot" runat="server" Visible="False"><a href="Tree.aspx">查询</a></asp:Panel>
<asp:Label ID="lblSql" runat="server" Visible="False" />
</form>
</body>
</html>
