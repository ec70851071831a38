<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.TechnologicalList" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>科技信息管理</title></head>
<body>
<form runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Button ID="btnAll" runat="server" Text="所有记录" />
<asp:Button ID="btnLocal" runat="server" Text="本站记录" />
<asp:Button ID="btnOther" runat="server" Text="非本站记录" />
<asp:DataGrid ID="dgInfo" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="10">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="del" runat="server" /></ItemTemplate></asp:TemplateColumn>
		<asp:BoundColumn DataField="Load_Date" HeaderText="时间" />
		<asp:HyperLinkColumn DataTextField="Question" HeaderText="问题" NavigateUrl="#" />
		<asp:ButtonColumn CommandName="Edit" Text="编辑" />
		<asp:ButtonColumn CommandName="Delete" Text="删除" ButtonType="LinkButton" />
		<asp:BoundColumn DataField="Info_ID" HeaderText="编号" />
	</Columns>
</asp:DataGrid>
<asp:Button ID="btnDelete" runat="server" Text="删除选中项" />
<asp:Button ID="btnUp" runat="server" Text="上传选中项" />
<p>
<asp:Label ID="Label5" runat="server">开始日期：</asp:Label><asp:TextBox ID="txtStartDate" runat="server" />
<asp:Label ID="Label6" runat="server">结束日期：</asp:Label><asp:TextBox ID="txtEndDate" runat="server" />
<asp:Button ID="btnDeleteAll" runat="server" Text="删除时间段内信息" />
</p>
<asp:Label ID="lblSqlstr" runat="server" Visible="False" />
<asp:Label ID="lblSqlstrType" runat="server" Visible="False" />
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
