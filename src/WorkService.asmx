<%@ WebService Language="C#" Class="Down.WorkService" %>
