<%@ Page Title="Licence expired" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="Expired.aspx.cs" Inherits="Expired" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <asp:Image ID="Image2" runat="server" ImageUrl="~/Images/redx.png" AlternateText="expired" />
    <asp:Label ID="Label1" runat="server" Text="Your licence has expired or could not be confirmed. Enter your product key and update the licence on the Settings page." />
    <p><asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/Settings.aspx" Text="Go to Settings" /></p>
    <p><asp:HyperLink ID="HyperLink4" runat="server" NavigateUrl="~/Default.aspx" Text="Home" /></p>
</asp:Content>
