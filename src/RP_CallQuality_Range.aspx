<%@ Page Title="Call quality (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_CallQuality_Range.aspx.cs" Inherits="RP_CallQuality_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="Label8" runat="server" Text="Call Quality Breakdown" /></h2>
    <p>From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" /> to <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
       <asp:Button ID="ButtonShow" runat="server" Text="Show" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Calls per quality range (%)" />
        <PlotArea>
            <Series>
                <telerik:BarSeries Name="Calls" DataFieldY="Val" />
            </Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <p>Good calls (quality 91% or better): <asp:Label ID="Label10" runat="server" EnableViewState="false" />
       Bad calls (below 91%): <asp:Label ID="Label12" runat="server" EnableViewState="false" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" EnableViewState="false" Width="400px">
        <ChartTitle Text="Good and bad calls" />
        <PlotArea>
            <Series>
                <telerik:PieSeries Name="Calls" DataFieldY="Val" NameField="Name" />
            </Series>
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
</asp:Content>
