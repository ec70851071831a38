<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.SupplyAndDemandList" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>供求信息管理</title></head>
<body>
<form runat="server">
<asp:DataGrid ID="dgPrice" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="20">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="del" runat="server" /></ItemTemplate></asp:TemplateColumn>
		<asp:BoundColumn DataField="Kind_name" HeaderText="类别" />
		<asp:BoundColumn DataField="i_title" HeaderText="标题" />
		<asp:BoundColumn DataField="i_contactor" HeaderText="联系人" />
		<asp:BoundColumn DataField="i_phone" HeaderText="电话" />
		<asp:BoundColumn DataField="i_publish_time" HeaderText="发布时间" />
		<asp:ButtonColumn CommandName="Delete" Text="删除" ButtonType="LinkButton" />
	</Columns>
</asp:DataGrid>
<asp:Button ID="btnDelete" runat="server" Text="删除选中项" />
<p>
<asp:Label ID="Label5" runat="server">开始日期：</asp:Label><asp:TextBox ID="txtStartDate" runat="server" />
<asp:Label ID="Label6" runat="server">结束日期：</asp:Label><asp:TextBox ID="txtEndDate" runat="server" />
<asp:Button ID="btnDeleteAll" runat="server" Text="删除时间段内信息" />
</p>
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
