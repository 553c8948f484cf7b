<%@ Page Title="Queues now" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="Default2.aspx.cs" Inherits="Default2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Response Group queues now</h2>
    <asp:Timer ID="callsTimer" runat="server" Interval="5000" OnTick="callsTimer_Tick" />
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="600px">
        <ChartTitle Text="Calls waiting per queue" />
        <PlotArea>
            <Series>
                <telerik:BarSeries Name="Calls waiting" DataFieldY="Val" />
            </Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
