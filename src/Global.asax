<%@ Application Inherits="Down.Global" %>
