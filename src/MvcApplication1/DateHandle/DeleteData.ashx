<%@ WebHandler Language="C#" CodeBehind="DeleteData.ashx.cs" Class="MvcApplication1.DateHandle.DeleteData" %>
