<%@ Application Codebehind="Global.asax.cs" Inherits="LorvaVex.MvcApplication" Language="C#" %>
