<%@ Page Title="Video ratings" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RatingByVideo.aspx.cs" Inherits="RP_RatingByVideo" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Users' video call ratings - all time</h2>
    <p>Excellent: <asp:Label ID="Label10" runat="server" /> Good: <asp:Label ID="Label12" runat="server" />
       Fair: <asp:Label ID="Label14" runat="server" /> Poor: <asp:Label ID="Label16" runat="server" />
       Really bad: <asp:Label ID="Label18" runat="server" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="400px">
        <ChartTitle Text="Calls per rating" />
        <PlotArea><Series><telerik:PieSeries Name="Calls" DataFieldY="Val" NameField="Name" /></Series></PlotArea>
    </telerik:RadHtmlChart>
    <h3>20 worst-rated callers</h3>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Rating over time" />
        <PlotArea><Series><telerik:AreaSeries Name="Rating" DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="700px">
        <ChartTitle Text="Average rating per month" />
        <PlotArea><Series><telerik:BarSeries Name="Average" DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="700px">
        <ChartTitle Text="Issues reported" />
        <PlotArea><Series><telerik:BarSeries Name="Reports" DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
