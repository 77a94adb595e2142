<%@ WebHandler Language="C#" CodeBehind="InsertData.ashx.cs" Class="MvcApplication1.DateHandle.InsertData" %>
