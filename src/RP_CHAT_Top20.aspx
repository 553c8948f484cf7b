<%@ Page Title="Top 20 chat users" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_CHAT_Top20.aspx.cs" Inherits="RP_CHAT_Top20" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Top 20 persistent chat users</h2>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Messages per user" />
        <PlotArea>
            <Series>
                <telerik:BarSeries Name="Messages" DataFieldY="Val" />
            </Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
</asp:Content>
