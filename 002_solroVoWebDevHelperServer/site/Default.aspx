<%@ Page Language="C#" %>
<script runat="server">
   void Page_Load(object sender, EventArgs e)
   {
      Cache["Greeting"] = "Hello from the sample site";
      Cache["Count"] = 42;
      if (!IsPostBack)
      {
         ViewState["Clicks"] = 0;
      }
   }

   void OnClick(object sender, EventArgs e)
   {
      ViewState["Clicks"] = (int) ViewState["Clicks"] + 1;
      Result.Text = "Posted back " + ViewState["Clicks"] + " time(s).";
   }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
   <title>DevInfo sample</title>
</head>
<body>
   <form id="MainForm" runat="server">
      <asp:TextBox ID="Name" runat="server" />
      <asp:Button ID="Post" runat="server" Text="Post back" OnClick="OnClick" />
      <asp:Label ID="Result" runat="server" />
   </form>
</body>
</html>
