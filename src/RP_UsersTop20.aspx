<%@ Page Title="Top 20 users" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_UsersTop20.aspx.cs" Inherits="RP_UsersTop20" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Top 20 users (all time)</h2>
    <h3>By number of audio/video calls</h3>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Calls per user" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Calls" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
    <h3>By minutes</h3>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Minutes per user" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Minutes" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid2" runat="server" CssClass="RadGrid" />
</asp:Content>
