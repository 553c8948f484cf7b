<%@ Page Title="Wallboard" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="Wallboard1.aspx.cs" Inherits="Wallboard1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" OnSkinChanged="RadSkinManager1_SkinChanged" OnPreRender="RadSkinManager1_PreRender" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="loadingPanel2" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="loadingPanel3" runat="server" />
    <p>
        <asp:Label ID="Label10" runat="server" Text="Queue:" />
        <telerik:RadComboBox ID="comboGroups" runat="server" AutoPostBack="true" OnSelectedIndexChanged="comboGroups_SelectedIndexChanged" />
        <asp:Label ID="Label2" runat="server" Text="Refresh:" />
        <telerik:RadComboBox ID="comboInterval" runat="server" AutoPostBack="true" OnSelectedIndexChanged="comboInterval_SelectedIndexChanged">
            <Items>
                <telerik:RadComboBoxItem Text="Normal" Value="Normal" Selected="true" />
                <telerik:RadComboBoxItem Text="Slower" Value="Slower" />
                <telerik:RadComboBoxItem Text="Faster" Value="Faster" />
            </Items>
        </telerik:RadComboBox>
        <asp:Label ID="Label3" runat="server" Text="Period:" />
        <telerik:RadComboBox ID="comboDate" runat="server" AutoPostBack="true">
            <Items>
                <telerik:RadComboBoxItem Text="Today" Value="Today" Selected="true" />
                <telerik:RadComboBoxItem Text="Week from Sunday" Value="WeekSunday" />
                <telerik:RadComboBoxItem Text="Week from Monday" Value="WeekMonday" />
                <telerik:RadComboBoxItem Text="Month" Value="Month" />
            </Items>
        </telerik:RadComboBox>
        <asp:CheckBox ID="CheckBox1" runat="server" Text="Show the callers on the map" />
    </p>
    <table class="RadGrid">
        <tr><th><asp:Label ID="Label4" runat="server" Text="Calls waiting now" /></th><td><asp:Label ID="activeCalls" runat="server" Text="0" /></td>
            <th><asp:Label ID="Label8" runat="server" Text="Longest wait now" /></th><td><asp:Label ID="longestCall" runat="server" Text="0:00" /></td></tr>
        <tr><th><asp:Label ID="Label6" runat="server" Text="Calls in the period" /></th><td><asp:Label ID="totalCalls" runat="server" Text="0" /></td>
            <th><asp:Label ID="Label7" runat="server" Text="Abandoned" /></th><td><asp:Label ID="abandonedCalls" runat="server" Text="0" /></td></tr>
        <tr><th><asp:Label ID="Label5" runat="server" Text="Average wait" /></th><td><asp:Label ID="avgWaitTime" runat="server" Text="0:00" /></td>
            <th><asp:Label ID="Label9" runat="server" Text="Average time to abandon" /></th><td><asp:Label ID="avgAbandonTime" runat="server" Text="0:00" /></td></tr>
    </table>
    <asp:Label ID="abrateLabel" runat="server" Text="Abandon Rate - 0%" />
    <telerik:RadLinearGauge ID="RadRadialGauge1" runat="server">
        <Scale>
            <Ranges>
                <telerik:GaugeRange Color="Green" From="0" To="10" />
                <telerik:GaugeRange Color="Orange" From="11" To="25" />
                <telerik:GaugeRange Color="Red" From="26" To="100" />
            </Ranges>
        </Scale>
    </telerik:RadLinearGauge>
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="500px">
        <ChartTitle Text="Calls per day, last 7 days" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Calls" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="500px">
        <ChartTitle Text="Calls per hour today" />
        <PlotArea>
            <Series><telerik:BarSeries Name="Calls" DataFieldY="Val" /></Series>
            <XAxis DataLabelsField="Name" />
        </PlotArea>
    </telerik:RadHtmlChart>
    <div>
        <asp:Label ID="inGroupLabel" runat="server" Text="Agents in Group" />
        <telerik:RadListBox ID="inLV" runat="server" />
        <telerik:RadLinearGauge ID="RadRadialGauge2" runat="server">
            <Scale>
                <Ranges>
                    <telerik:GaugeRange Color="Red" From="0" To="35" />
                    <telerik:GaugeRange Color="Orange" From="35" To="75" />
                    <telerik:GaugeRange Color="Green" From="75" To="100" />
                </Ranges>
            </Scale>
        </telerik:RadLinearGauge>
        <asp:Label ID="outGroupLabel" runat="server" Text="Agents out of Group" />
        <telerik:RadListBox ID="outLV" runat="server" />
        <telerik:RadLinearGauge ID="RadRadialGauge3" runat="server">
            <Scale>
                <Ranges>
                    <telerik:GaugeRange Color="Green" From="0" To="25" />
                    <telerik:GaugeRange Color="Orange" From="26" To="65" />
                    <telerik:GaugeRange Color="Red" From="66" To="100" />
                </Ranges>
            </Scale>
        </telerik:RadLinearGauge>
    </div>
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="500px">
        <ChartTitle Text="Calls answered per agent in the period" />
        <PlotArea>
            <Series><telerik:PieSeries Name="Answered" DataFieldY="Val" NameField="Name" /></Series>
        </PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="500px">
        <ChartTitle Text="Calls this hour and the next, per weekday of the last 7 days:" />
    </telerik:RadHtmlChart>
    <telerik:RadMap ID="RadMap1" runat="server" CssClass="RadGrid" />
    <asp:Panel ID="Panel1" runat="server"><asp:Timer ID="callsTimer" runat="server" Interval="5000" OnTick="callsTimer_Tick" /></asp:Panel>
    <asp:Panel ID="Panel2" runat="server"><asp:Timer ID="cdrTimer" runat="server" Interval="12000" OnTick="cdrTimer_Tick" /></asp:Panel>
    <asp:Panel ID="Panel3" runat="server"><asp:Timer ID="mapTimer" runat="server" Interval="45000" OnTick="mapTimer_Tick" /></asp:Panel>
</asp:Content>
