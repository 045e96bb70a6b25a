<%@ WebService Language="C#" Class="IxviZo.WebJob" %>
