<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.PriceInfo" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>价格查询</title></head>
<body>
<form runat="server">
<asp:Panel ID="Place" runat="server">
	<h3><asp:Label ID="lblTitle" runat="server" /></h3>
	<asp:Label ID="lblMain" runat="server" /><asp:DropDownList ID="ddlMain" runat="server" />
	<asp:Label ID="lblOther" runat="server" /><asp:ListBox ID="lbOther" runat="server" SelectionMode="Multiple" />
	<asp:Label ID="lblNotice" runat="server" /><br />
	价格：<asp:TextBox ID="txtPriceStart" runat="server" /> 到 <asp:TextBox ID="txtPriceEnd" runat="server" /><br />
	日期：<asp:TextBox ID="txtStartDate" runat="server" /> 到 <asp:TextBox ID="txtEndDate" runat="server" />（yyyyMMdd）
	<asp:Button ID="btnSearch" runat="server" Text="查询" />
</asp:Panel>
<asp:DataGrid ID="dgPrice" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="10">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:BoundColumn DataField="Product_desc" HeaderText="产品" />
		<asp:BoundColumn DataField="Area_desc" HeaderText="市场" />
		<asp:BoundColumn DataField="price" HeaderText="价格" />
		<asp:BoundColumn DataField="Time_id" HeaderText="日期" />
		<asp:ButtonColumn CommandName="Price" Text="价格走势" />
		<asp:ButtonColumn CommandName="Market" Text="市场比较" />
	</Columns>
</asp:DataGrid>
<asp:Panel ID="Foot" runat="server"><a href="Menu.aspx">返回</a></asp:Panel>
<asp:Label ID="lblSql" runat="server" Visible="False" />
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
