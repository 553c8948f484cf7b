<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="Header.ascx.cs" Inherits="SkinManager.Header" %>
<%@ Register TagPrefix="qsf" Namespace="SkinManager" Assembly="Site" %>
<span class="skinChooser">Skin: <qsf:QSFSkinManager ID="RadSkinManager1" runat="server" ShowChooser="true" /></span>
