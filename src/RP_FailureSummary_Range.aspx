<%@ Page Title="Failure summary (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_FailureSummary_Range.aspx.cs" Inherits="RP_FailureSummary_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Failures between two dates</h2>
    <p>From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
       to <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
       step <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true"><Items>
           <telerik:RadComboBoxItem Text="Hourly" Value="Hourly" Selected="true" /><telerik:RadComboBoxItem Text="Daily" Value="Daily" />
           <telerik:RadComboBoxItem Text="Weekly" Value="Weekly" /><telerik:RadComboBoxItem Text="Monthly" Value="Monthly" />
           <telerik:RadComboBoxItem Text="Yearly" Value="Yearly" /></Items></telerik:RadComboBox>
       <asp:Button runat="server" Text="Show" /></p>
    <h4>Failed peer-to-peer sessions (all media)</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="600px"><ChartTitle Text="Failed sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Failed peer-to-peer instant messaging sessions</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="600px"><ChartTitle Text="Failed IM sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Failed peer-to-peer audio sessions</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="600px"><ChartTitle Text="Failed audio sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Failed peer-to-peer application sharing sessions</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="600px"><ChartTitle Text="Failed application sharing sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Conferences with a failed session (all media)</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="600px"><ChartTitle Text="Failed conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Conferences with a failed instant messaging session</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart8" runat="server" Width="600px"><ChartTitle Text="Failed IM conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Conferences with a failed audio or video session</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart9" runat="server" Width="600px"><ChartTitle Text="Failed A/V conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <h4>Conferences with a failed application sharing session</h4>
    <telerik:RadHtmlChart ID="RadHtmlChart10" runat="server" Width="600px"><ChartTitle Text="Failed application sharing conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
</asp:Content>
