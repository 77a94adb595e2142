<%@ WebHandler Language="C#" CodeBehind="UpdateData.ashx.cs" Class="MvcApplication1.DateHandle.UpdateData" %>
