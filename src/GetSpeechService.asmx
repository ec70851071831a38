<%@ WebService Language="C#" Class="Down.GetSpeechService" %>
