<%@ Page Title="Video ratings (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RatingByVideo_Range.aspx.cs" Inherits="RP_RatingByVideo_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2><asp:Label ID="Label8" runat="server" Text="Users' video call ratings" /></h2>
    <p>From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" /> <asp:Label ID="Label20" runat="server" Text="to" />
       <telerik:RadDatePicker ID="RadDatePicker2" runat="server" /> <asp:Button ID="ButtonShow" runat="server" Text="Show" /></p>
    <p><asp:Label ID="Label9" runat="server" Text="Excellent:" /> <asp:Label ID="Label10" runat="server" EnableViewState="false" />
       <asp:Label ID="Label11" runat="server" Text="Good:" /> <asp:Label ID="Label12" runat="server" EnableViewState="false" />
       <asp:Label ID="Label13" runat="server" Text="Fair:" /> <asp:Label ID="Label14" runat="server" EnableViewState="false" />
       <asp:Label ID="Label15" runat="server" Text="Poor:" /> <asp:Label ID="Label16" runat="server" EnableViewState="false" />
       <asp:Label ID="Label17" runat="server" Text="Really bad:" /> <asp:Label ID="Label18" runat="server" EnableViewState="false" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="400px">
        <ChartTitle Text="Calls per rating" />
        <PlotArea><Series><telerik:PieSeries Name="Calls" DataFieldY="Val" NameField="Name" /></Series></PlotArea>
    </telerik:RadHtmlChart>
    <h3><asp:Label ID="Label19" runat="server" Text="20 worst-rated callers" /></h3>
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
