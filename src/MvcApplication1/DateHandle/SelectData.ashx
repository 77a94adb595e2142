<%@ WebHandler Language="C#" CodeBehind="SelectData.ashx.cs" Class="MvcApplication1.DateHandle.SelectData" %>
