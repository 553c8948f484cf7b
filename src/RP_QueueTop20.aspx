<%@ Page Title="Top 20 queues" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_QueueTop20.aspx.cs" Inherits="RP_QueueTop20" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Top 20 Response Group queues (all time)</h2>
    <h3><asp:Label ID="Label8" runat="server" Text="By number of audio/video calls" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Calls per queue" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Calls" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
    <h3><asp:Label ID="Label9" runat="server" Text="By minutes" /></h3>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Minutes per queue" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Minutes" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid2" runat="server" CssClass="RadGrid" />
</asp:Content>
