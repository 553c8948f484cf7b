<%@ Page Title="Usage summary (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_UsageSummary_Range.aspx.cs" Inherits="RP_UsageSummary_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Usage summary between two dates</h2>
    <p><asp:Label ID="Label8" runat="server" Text="From" /> <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
       <asp:Label ID="Label17" runat="server" Text="to" /> <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
       <asp:Label ID="Label21" runat="server" Text="step" /> <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true"><Items>
           <telerik:RadComboBoxItem Text="Hourly" Value="Hourly" Selected="true" /><telerik:RadComboBoxItem Text="Daily" Value="Daily" />
           <telerik:RadComboBoxItem Text="Weekly" Value="Weekly" /><telerik:RadComboBoxItem Text="Monthly" Value="Monthly" />
           <telerik:RadComboBoxItem Text="Yearly" Value="Yearly" /></Items></telerik:RadComboBox>
       <asp:Button runat="server" Text="Show" /></p>
    <asp:Label ID="Label9" runat="server" Text="Peer-to-peer sessions (all media)" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="600px"><ChartTitle Text="Sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label11" runat="server" Text="Peer-to-peer instant messaging sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="600px"><ChartTitle Text="IM sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label12" runat="server" Text="Peer-to-peer audio sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="600px"><ChartTitle Text="Audio sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label13" runat="server" Text="Peer-to-peer application sharing sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="600px"><ChartTitle Text="Application sharing sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label14" runat="server" Text="Peer-to-peer video sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart5" runat="server" Width="600px"><ChartTitle Text="Video sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label15" runat="server" Text="Minutes of peer-to-peer audio" />
    <telerik:RadHtmlChart ID="RadHtmlChart6" runat="server" Width="600px"><ChartTitle Text="Audio minutes" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label16" runat="server" Text="Conferences (all media)" />
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="600px"><ChartTitle Text="Conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label1" runat="server" Text="Conferences with instant messaging" />
    <telerik:RadHtmlChart ID="RadHtmlChart8" runat="server" Width="600px"><ChartTitle Text="IM conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label18" runat="server" Text="Conferences with audio or video" />
    <telerik:RadHtmlChart ID="RadHtmlChart9" runat="server" Width="600px"><ChartTitle Text="A/V conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label19" runat="server" Text="Conferences with application sharing" />
    <telerik:RadHtmlChart ID="RadHtmlChart10" runat="server" Width="600px"><ChartTitle Text="Application sharing conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label20" runat="server" Text="Minutes of conference audio" />
    <telerik:RadHtmlChart ID="RadHtmlChart11" runat="server" Width="600px"><ChartTitle Text="Conference audio minutes" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
</asp:Content>
