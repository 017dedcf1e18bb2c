/*
 * Admin page that lists the categories of the forum picked in SForum in a DataGrid, and lets the
 * user add, renumber, rename and delete them. Show is the single place that binds the grid: it
 * builds a bbsCategoryModule for the selected forum and binds its Items. Every handler that
 * changes data or edit mode resets or sets EditItemIndex and then calls Show again. The grid rows
 * are read by cell position: cell 2 holds the current ID, cell 3 the name, cell 4 the ID to store,
 * and cell 6 the forum ID. A category is looked up by the pair of its ID and forum ID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.FunctionModules;

namespace ixdavan.Admin
{
  public class A_Category : A_BASE
  {
    protected System.Web.UI.WebControls.DataGrid List = new System.Web.UI.WebControls.DataGrid();
    protected ForumBrowser SForum = new ForumBrowser();
    protected TextBox Name = new TextBox();
    protected Button Submit = new Button();
    
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      SForum.SelectedIndexChanged += new EventHandler(SForum_SelectedIndexChanged);
      Submit.Click += new EventHandler(Submit_Click);
      List.EditCommand += new DataGridCommandEventHandler(List_EditCommand);
      List.CancelCommand += new DataGridCommandEventHandler(List_CancelCommand);
      List.UpdateCommand += new DataGridCommandEventHandler(List_UpdateCommand);
      List.DeleteCommand += new DataGridCommandEventHandler(List_DeleteCommand);
      List.ItemDataBound += new DataGridItemEventHandler(List_ItemDataBound);
      // Binding happens here only on the first request; on postbacks the handlers wired above call
      // Show after their change.
      if (!Page.IsPostBack)
        Show();
    }
    
    private void Show()
    {
      int forum = 0;
      // A selected value that is not an integer (for example an empty selection) leaves forum at
      // 0, so the module is built for forum 0.
      if ( Global.IsInteger(SForum.SelectedValue) )  
        forum = int.Parse(SForum.SelectedValue);
        
      bbsCategoryModule m = new bbsCategoryModule(forum);
      List.DataSource = m.Items;
      List.DataBind();
    }
    
    private void SForum_SelectedIndexChanged(object sender, System.EventArgs _e)
    {
      Show();
    }
    
    void Submit_Click(object sender, System.EventArgs _e)
    {
      if (SForum.SelectedValue.Length==0)
          Global._ERR_Page("<><><>" + this["noForum"]);
      if (Name.Text.Trim().Length == 0)
          Global._ERR_Page("<><><>" + this["noName"]);

      bbsCategoryModule m = new bbsCategoryModule();
          
      // The three-argument constructor sets both ID and NewID to 0. Only emptiness of the forum
      // value is checked above before it is parsed.
      if ( m.Add(new Category(0, Name.Text.Trim(), int.Parse(SForum.SelectedValue) ))==true )
      {
        List.EditItemIndex = -1;
        Show();
        // The {0} placeholder in the message is filled with the trimmed name that was just added.
        JsInfo(this["jsInfo"].Replace("{0}", Name.Text.Trim() ));
      }
      else
        Global._ERR_Page("<><><>" + this["addErr"]);
    }

    private void List_EditCommand(object source, DataGridCommandEventArgs e)
    {
      // Rebinding is what makes the clicked row render with its edit controls.
      List.EditItemIndex = e.Item.ItemIndex;
      Show();
    }

    private void List_CancelCommand(object source, DataGridCommandEventArgs e)
    {
      List.EditItemIndex = -1;
      Show();
    }

    private void List_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
      bbsCategoryModule m = new bbsCategoryModule();

      // In edit mode, cells 3 and 4 hold a TextBox as their first control, so the typed values are
      // read from those boxes.
      string newID = ((TextBox)e.Item.Cells[4].Controls[0]).Text.Trim();
      // The new ID must be a positive integer. If it differs from the current ID in cell 2, no
      // category with that ID may already exist in the same forum. For example, changing ID 3 to 5
      // fails when forum 6 already has category 5. Keeping the same ID skips the lookup.
      if ( newID.Length == 0 || !Global.IsInteger(newID) || int.Parse(newID) <= 0 )
        Global._ERR_Page("<><><>" + this["idErr"]);
      else if ( newID != e.Item.Cells[2].Text &&
                m[int.Parse(newID), int.Parse(e.Item.Cells[6].Text)] != null )
        Global._ERR_Page("<><><>" + this["idErr"]);

      string name = ((TextBox)e.Item.Cells[3].Controls[0]).Text.Trim();
      if ( name.Length == 0 )
        Global._ERR_Page("<><><>" + this["noName"]);

      // ID is the current ID and NewID is the typed one, so the module can find the stored row and
      // renumber it in one update.
      Category c = new Category(
                   int.Parse(e.Item.Cells[2].Text), int.Parse(newID), 
                   name,
                   int.Parse(e.Item.Cells[6].Text));

      if ( m.Update(c) ) 
      {
        List.EditItemIndex = -1;
        Show();
      }
      else
        Global._ERR_Page("<><><>" + this["updateErr"]);
    }

    private void List_DeleteCommand(object source, DataGridCommandEventArgs e)
    {
      bbsCategoryModule m = new bbsCategoryModule();
      // The category is first fetched through the module's indexer by its ID and forum ID, and
      // that object is what gets deleted.
      if ( m.Delete(m[int.Parse(e.Item.Cells[2].Text), int.Parse(e.Item.Cells[6].Text)]) ) 
      {
        List.EditItemIndex = -1;
        Show();
      }
      else
        Global._ERR_Page("<><><>" + this["deleteErr"]);
    }

    private void List_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
      // Header, footer and pager rows are skipped because they carry no Category as DataItem.
      if (e.Item.ItemType == ListItemType.Item ||
          e.Item.ItemType == ListItemType.AlternatingItem ||
          e.Item.ItemType == ListItemType.EditItem)
      {
        Button deleteButton = (Button)e.Item.FindControl("DataGridTemplate_Delete");
        if (deleteButton != null)
        { 
          // The delete only posts back if the user confirms the browser dialog.
          deleteButton.Attributes.Add("onclick", "return confirm('Are you sure?');");
        }

        System.Web.UI.WebControls.Literal ForumTitle = (System.Web.UI.WebControls.Literal)e.Item.FindControl("ForumTitle");
        if (ForumTitle != null)
        { 
          Category c = (Category)e.Item.DataItem;
          // The forum title comes from the cached board table row that matches the category's
          // ForumID. When no row is found, the literal keeps its template text.
          System.Data.DataRow r = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, c.ForumID, "", "", false);
          if (r != null)
          { 
            ForumTitle.Text = r["BoardTitle"].ToString();
          }
        }
      }
    }    
  }
}
