<%@ Page Title="Response Group usage trend (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RGSUsage_Trend_Range.aspx.cs" Inherits="dravinia.RP_RGSUsage_Trend_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Response Group usage between two dates</h2>
    <p>
        <asp:Label ID="Label8" runat="server" Text="From:" /> <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
        <asp:Label ID="Label20" runat="server" Text="To:" /> <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
        <asp:Button ID="ShowButton" runat="server" Text="Show" />
    </p>
    <p><asp:Label ID="Label9" runat="server" Text="Calls that reached a Response Group workflow, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Calls received" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label11" runat="server" Text="Calls that ended before any agent was offered them, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Calls offered to no agent" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label12" runat="server" Text="Calls an agent answered, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Calls answered" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label13" runat="server" Text="Calls no agent answered, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Calls abandoned" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label14" runat="server" Text="Offers of a call to an agent that the agent answered, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart5" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Agent offers answered" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label15" runat="server" Text="Offers of a call to an agent that the agent did not answer, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart6" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Agent offers missed" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label16" runat="server" Text="Average duration of the calls, in seconds, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Average call duration (s)" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label17" runat="server" Text="Calls answered after an agent had missed them, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart8" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Answered after a missed offer" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
    <p><asp:Label ID="Label18" runat="server" Text="Calls abandoned after an agent had missed them, per hour" /></p>
    <telerik:RadHtmlChart ID="RadHtmlChart9" runat="server" Width="800px" Height="250px">
        <ChartTitle Text="Abandoned after a missed offer" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea>
    </telerik:RadHtmlChart>
</asp:Content>
