<%@ Page Title="Conference activity" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="CF_HourlyStats.aspx.cs" Inherits="CF_HourlyStats" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Conference activity per hour, last 24 hours</h2>
    Pool: <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Conferences" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Audio/video conferences" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="700px">
        <ChartTitle Text="IM conference legs" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="700px">
        <ChartTitle Text="Conference minutes" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart5" runat="server" Width="700px">
        <ChartTitle Text="Conference user minutes" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart6" runat="server" Width="700px">
        <ChartTitle Text="Conference participants" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="700px">
        <ChartTitle Text="Conference organizers" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
