<%@ Application Inherits="MasterDetailGridTest.Global" Language="C#" %>
