<%@ WebService Language="C#" Class="Down.GetWebService" %>
