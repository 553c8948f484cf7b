<%@ Page Title="Settings" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="Settings.aspx.cs" Inherits="Settings" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <h2><asp:Label ID="Label6" runat="server" Text="Settings" /></h2>
    <p><asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/Default.aspx" Text="Back to the reports" />
       <telerik:RadButton ID="RadSave0" runat="server" Text="Clear all saved settings" OnClick="RadSave0_Click" /></p>
    <fieldset>
        <legend><asp:Label ID="Label20" runat="server" Text="Licence" /></legend>
        <asp:Label ID="Label9" runat="server" Text="Product key:" />
        <telerik:RadTextBox ID="RadPK" runat="server" Width="300px" />
        <asp:Image ID="ImageDRAVINIA" runat="server" ImageUrl="~/Images/redx.png" AlternateText="licence state" />
        <asp:Button ID="Button1" runat="server" Text="Update licence" OnClick="Button1_Click" /><br />
        <asp:Label ID="Label22" runat="server" Text="Company:" /> <asp:Label ID="companyLabel" runat="server" /><br />
        <asp:Label ID="Label23" runat="server" Text="Expires:" /> <asp:Label ID="expireLabel" runat="server" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label21" runat="server" Text="Front end / Response Group SQL server (rgsconfig, rgsdyn, cpsdyn, mgc, rtcab)" /></legend>
        <asp:Label ID="Label7" runat="server" Text="Server:" /> <telerik:RadTextBox ID="RadRTCInstance" runat="server" />
        <asp:Label ID="Label10" runat="server" Text="User:" /> <telerik:RadTextBox ID="RadRTCUser" runat="server" />
        <asp:Label ID="Label12" runat="server" Text="Password:" /> <telerik:RadTextBox ID="RadRTCPassword" runat="server" />
        <telerik:RadButton ID="RadButtonRTC" runat="server" Text="Test &amp; save" OnClick="RadButtonRTC_Click" />
        <asp:Image ID="ImageRTC" runat="server" ImageUrl="~/Images/redx.png" AlternateText="connection state" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label8" runat="server" Text="Monitoring SQL server (lcsCDR, QoEMetrics)" /></legend>
        <asp:Label ID="Label11" runat="server" Text="Server:" /> <telerik:RadTextBox ID="RadCDRInstance" runat="server" />
        <asp:Label ID="Label13" runat="server" Text="User:" /> <telerik:RadTextBox ID="RadCDRUser" runat="server" />
        <asp:Label ID="Label24" runat="server" Text="Password:" /> <telerik:RadTextBox ID="RadCDRPassword" runat="server" />
        <telerik:RadButton ID="RadCDRTest" runat="server" Text="Test &amp; save" OnClick="RadCDRTest_Click" />
        <asp:Image ID="ImageCDR" runat="server" ImageUrl="~/Images/redx.png" AlternateText="connection state" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label25" runat="server" Text="Archiving SQL server (LcsLog)" /></legend>
        <asp:Label ID="Label26" runat="server" Text="Server:" /> <telerik:RadTextBox ID="RadARCInstance" runat="server" />
        <asp:Label ID="Label14" runat="server" Text="User:" /> <telerik:RadTextBox ID="RadARCUser" runat="server" />
        <asp:Label ID="Label15" runat="server" Text="Password:" /> <telerik:RadTextBox ID="RadARCPassword" runat="server" />
        <telerik:RadButton ID="RadARCTest" runat="server" Text="Test &amp; save" OnClick="RadARCTest_Click" />
        <asp:Image ID="ImageARC" runat="server" ImageUrl="~/Images/redx.png" AlternateText="connection state" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label16" runat="server" Text="Wallboard thresholds" /></legend>
        <asp:Label ID="Label17" runat="server" Text="Abandon rate green up to:" /> <telerik:RadComboBox ID="ABGreenCombo" runat="server" />
        orange up to: <telerik:RadComboBox ID="ABOrangeCombo" runat="server" /><br />
        <asp:Label ID="Label18" runat="server" Text="Agents in group green from:" /> <telerik:RadComboBox ID="AGGreenCombo" runat="server" />
        <asp:Label ID="Label19" runat="server" Text="orange from:" /> <telerik:RadComboBox ID="AGOrangeCombo" runat="server" /><br />
        <asp:CheckBox ID="CheckBox1" runat="server" Text="Show minor grid lines on charts" />
    </fieldset>
    <telerik:RadButton ID="RadSave" runat="server" Text="Save" OnClick="RadSave_Click" />
</asp:Content>
