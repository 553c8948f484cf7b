<%@ Page Title="Registrations (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RegistrationSummary_Range.aspx.cs" Inherits="RP_RegistrationSummary_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Registrations per hour</h2>
    Pool: <telerik:RadComboBox ID="RadComboBox1" runat="server" AutoPostBack="true" />
    From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
    to <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
    <asp:Button ID="ShowButton" runat="server" Text="Show" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="700px">
        <ChartTitle Text="Registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="700px">
        <ChartTitle Text="Registered users per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="700px">
        <ChartTitle Text="Internal registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="700px">
        <ChartTitle Text="External registrations per hour" />
        <PlotArea>
            <Series><telerik:AreaSeries DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
