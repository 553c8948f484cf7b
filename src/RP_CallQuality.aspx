<%@ Page Title="Call quality" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_CallQuality.aspx.cs" Inherits="RP_CallQuality" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2><asp:Label ID="Label8" runat="server" Text="Call Quality Breakdown - all audio/video calls" /></h2>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Calls per quality range (%)" />
        <PlotArea>
            <Series>
                <telerik:BarSeries Name="Calls" DataFieldY="Val" />
            </Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label9" runat="server" Text="Good calls (quality 91% or better):" /> <asp:Label ID="Label10" runat="server" />
       <asp:Label ID="Label11" runat="server" Text="Bad calls (below 91%):" /> <asp:Label ID="Label12" runat="server" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="400px">
        <ChartTitle Text="Good and bad calls" />
        <PlotArea>
            <Series>
                <telerik:PieSeries Name="Calls" DataFieldY="Val" NameField="Name" />
            </Series>
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
</asp:Content>
