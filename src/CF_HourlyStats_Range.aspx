<%@ Page Title="Conference activity (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="CF_HourlyStats_Range.aspx.cs" Inherits="CF_HourlyStats_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2><asp:Label ID="Label8" runat="server" Text="Conference activity per hour" /></h2>
    <asp:Label ID="Label10" runat="server" Text="Pool:" /> <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true" />
    From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
    <asp:Label ID="Label17" runat="server" Text="to (inclusive)" /> <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
    <asp:Button ID="ShowButton" runat="server" Text="Show" />
    <h3><asp:Label ID="Label9" runat="server" Text="Conferences" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Conferences per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label11" runat="server" Text="Audio/video conferences" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Audio/video conferences per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label12" runat="server" Text="IM conference legs" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="700px">
        <ChartTitle Text="IM conference legs per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label13" runat="server" Text="Conference minutes" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="700px">
        <ChartTitle Text="Conference minutes per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label14" runat="server" Text="Conference user minutes" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart5" runat="server" Width="700px">
        <ChartTitle Text="Conference user minutes per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label15" runat="server" Text="Conference participants" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart6" runat="server" Width="700px">
        <ChartTitle Text="Conference participants per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label16" runat="server" Text="Conference organizers" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="700px">
        <ChartTitle Text="Conference organizers per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
