<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.ConifgPrice" %>
<%@ Register TagPrefix="wd" Namespace="WebDialog" Assembly="Host" %>
<html>
<head><title>价格信息对应</title></head>
<body>
<form runat="server">
<asp:Label ID="Label3" runat="server">对应栏目StructID：</asp:Label><asp:TextBox ID="txtStructID" runat="server" />
<asp:Label ID="Label4" runat="server">标题字段：</asp:Label><asp:TextBox ID="txtTitle" runat="server" />
<asp:Label ID="Label5" runat="server">关键字字段：</asp:Label><asp:TextBox ID="txtKeyword" runat="server" />
<asp:Button ID="btnSetStructID" runat="server" Text="设置" />
<asp:DataGrid ID="dgPriceList" runat="server" AutoGenerateColumns="False">
	<Columns>
		<asp:ButtonColumn CommandName="Select" Text="选择" />
		<asp:BoundColumn DataField="Key" HeaderText="价格信息属性" />
		<asp:BoundColumn DataField="Value" HeaderText="栏目属性" />
		<asp:ButtonColumn CommandName="Delete" Text="删除" />
	</Columns>
</asp:DataGrid>
<asp:Label ID="Label1" runat="server">价格信息属性：</asp:Label><asp:TextBox ID="txtSource" runat="server" />
<asp:Label ID="Label2" runat="server">栏目属性：</asp:Label><asp:TextBox ID="txtTarget" runat="server" />
<asp:Label ID="lblPriceSelected" runat="server" Visible="False" />
<asp:Button ID="btnAdd" runat="server" Text="添加" />
<asp:Button ID="btnSave" runat="server" Text="保存" Enabled="False" />
<asp:Button ID="btnCancel" runat="server" Text="取消" Enabled="False" />
<wd:Dialog ID="Dialog1" runat="server" />
</form>
</body>
</html>
