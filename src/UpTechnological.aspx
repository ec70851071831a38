<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.UpTechnological" %>
<html>
<head><title>发布科技信息</title></head>
<body>
<form id="myform" runat="server">
行业分类：
<asp:DropDownList ID="ddlKind1" runat="server" AutoPostBack="True" />
<asp:DropDownList ID="ddlKind2" runat="server" AutoPostBack="True" />
<asp:DropDownList ID="ddlKind3" runat="server" AutoPostBack="True" />
<asp:DropDownList ID="ddlKind4" runat="server" AutoPostBack="True" />
<asp:DropDownList ID="ddlKind5" runat="server" AutoPostBack="True" />
<asp:DropDownList ID="ddlKind6" runat="server" /><br />
问题：<asp:TextBox ID="txtQuestion" runat="server" TextMode="MultiLine" /><br />
答案：<asp:TextBox ID="txtAnswer" runat="server" TextMode="MultiLine" /><br />
语音号：<asp:TextBox ID="txtNumber" runat="server" /><br />
范围：<asp:DropDownList ID="ddlArea" runat="server" /><asp:Button ID="btnAdd" runat="server" Text="添加范围" />
省份：<asp:DropDownList ID="ddlProvince" runat="server" /><asp:Button ID="btnAddPri" runat="server" Text="添加省份" /><br />
<asp:ListBox ID="lbList" runat="server" SelectionMode="Multiple" />
<asp:Button ID="btnDelete" runat="server" Text="删除" /><asp:Button ID="btnClean" runat="server" Text="清空" /><br />
<asp:CheckBox ID="ckIsUpload" runat="server" Text="上传到三电合一" />
<asp:Button ID="Button1" runat="server" Text="保存" />
</form>
</body>
</html>
