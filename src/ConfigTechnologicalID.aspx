<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.ConfigTechnologicalID" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>科技信息定制ID</title></head>
<body>
<form runat="server">
<asp:DataGrid ID="dgTECHIDList" runat="server" AutoGenerateColumns="False">
	<Columns>
		<asp:ButtonColumn CommandName="Select" Text="选择" />
		<asp:BoundColumn DataField="!" HeaderText="定制ID" />
		<asp:ButtonColumn CommandName="Delete" Text="删除" />
	</Columns>
</asp:DataGrid>
<asp:Label ID="Label2" runat="server">定制ID：</asp:Label><asp:TextBox ID="txtCustomizeID" runat="server" />
<asp:Label ID="lblIDSelected" runat="server" Visible="False" />
<asp:Button ID="btnAdd" runat="server" Text="添加" />
<asp:Button ID="btnSave" runat="server" Text="保存" Enabled="False" />
<asp:Button ID="btnCancel" runat="server" Text="取消" Enabled="False" />
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
