<%@ Page Language="C#" AutoEventWireup="false" Inherits="Down.Menu" %>
<html>
<head><title>菜单</title></head>
<body>
<form runat="server">
<asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="ConfigDownloadRules.aspx" Target="main">下载设置</asp:HyperLink><br />
<asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="ConfigTechnologicalID.aspx" Target="main">科技信息定制ID</asp:HyperLink><br />
<asp:HyperLink ID="HyperLink3" runat="server" NavigateUrl="ConfigTechnological.aspx" Target="main">科技信息对应</asp:HyperLink><br />
<asp:HyperLink ID="HyperLink4" runat="server" NavigateUrl="ConifgPrice.aspx" Target="main">价格信息对应</asp:HyperLink><br />
<asp:HyperLink ID="HyperLink5" runat="server" NavigateUrl="ConfigSupplyAndDemand.aspx" Target="main">供求信息对应</asp:HyperLink><br />
<a href="PriceList.aspx" target="main">价格信息管理</a><br />
<a href="PriceInfo.aspx?Main=Market" target="main">按市场查询价格</a><br />
<a href="PriceInfo.aspx?Main=Product" target="main">按产品查询价格</a><br />
<a href="SupplyAndDemandList.aspx" target="main">供求信息管理</a><br />
<a href="TechnologicalList.aspx" target="main">科技信息管理</a><br />
<a href="Tree.aspx" target="main">科技信息查询</a><br />
<a href="UpTechnological.aspx" target="main">发布科技信息</a><br />
</form>
</body>
</html>
