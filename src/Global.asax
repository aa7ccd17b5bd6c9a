<%@ Application Codebehind="Global.asax.cs" Inherits="rscwa2.Global" %>
