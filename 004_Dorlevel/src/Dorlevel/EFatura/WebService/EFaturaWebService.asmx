<%@ WebService Language="C#" CodeBehind="EFaturaWebService.asmx.cs" Class="Dorlevel.EFatura.WebService.EFaturaWebService" %>
