<%@ Application Inherits="MvcApplication1.MvcApplication" Language="C#" %>
