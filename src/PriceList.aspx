<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.PriceList" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>价格信息管理</title></head>
<body>
<form runat="server">
<asp:DataGrid ID="dgPrice" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="20">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="del" runat="server" /></ItemTemplate></asp:TemplateColumn>
		<asp:BoundColumn DataField="Product_desc" HeaderText="产品" />
		<asp:BoundColumn DataField="Area_desc" HeaderText="市场" />
		<asp:BoundColumn DataField="price" HeaderText="价格" />
		<asp:BoundColumn DataField="Time_id" HeaderText="日期" />
		<asp:ButtonColumn CommandName="Delete" Text="删除" ButtonType="LinkButton" />
	</Columns>
</asp:DataGrid>
<asp:Button ID="btnDelete" runat="server" Text="删除选中项" />
<p>
<asp:Label ID="Label1" runat="server">产品：</asp:Label><asp:DropDownList ID="ddlProduct" runat="server" />
<asp:Label ID="Label2" runat="server">市场：</asp:Label><asp:DropDownList ID="ddlMarket" runat="server" />
<asp:Label ID="Label3" runat="server">价格：</asp:Label><asp:TextBox ID="txtPrice" runat="server" />
<asp:Label ID="Label4" runat="server">日期：</asp:Label><asp:TextBox ID="txtDate" runat="server" />
<asp:Button ID="btnAdd" runat="server" Text="添加" />
</p>
<p>
<asp:Label ID="Label5" runat="server">开始日期：</asp:Label><asp:TextBox ID="txtStartDate" runat="server" />
<asp:Label ID="Label6" runat="server">结束日期：</asp:Label><asp:TextBox ID="txtEndDate" runat="server" />
<asp:Button ID="btnDeleteAll" runat="server" Text="删除时间段内信息" />
</p>
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
