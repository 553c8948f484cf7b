<%@ Page Title="Registrations" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RegistrationSummary.aspx.cs" Inherits="RP_RegistrationSummary" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2><asp:Label ID="Label8" runat="server" Text="Registrations per hour since this hour yesterday" /></h2>
    <asp:Label ID="Label10" runat="server" Text="Pool:" /> <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true" />
    <h3><asp:Label ID="Label9" runat="server" Text="Registrations" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label11" runat="server" Text="Registered users" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Registered users per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label12" runat="server" Text="Internal registrations" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="700px">
        <ChartTitle Text="Internal registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label13" runat="server" Text="External registrations" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="700px">
        <ChartTitle Text="External registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
