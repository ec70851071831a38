<%@ WebService Language="C#" Class="Down.DownloadService.DownloadWebService" %>
