<%@ Page Title="Audio ratings (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RatingByURI_Range.aspx.cs" Inherits="RP_RatingByURI_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Users' audio call ratings</h2>
    <p>From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" /> to <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
       <asp:Button ID="ButtonShow" runat="server" Text="Show" /></p>
    <p>Excellent: <asp:Label ID="Label10" runat="server" EnableViewState="false" /> Good: <asp:Label ID="Label12" runat="server" EnableViewState="false" />
       Fair: <asp:Label ID="Label14" runat="server" EnableViewState="false" /> Poor: <asp:Label ID="Label16" runat="server" EnableViewState="false" />
       Really bad: <asp:Label ID="Label18" runat="server" EnableViewState="false" /></p>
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
