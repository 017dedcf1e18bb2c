/*
 * Renders a pager as an HTML literal. In CreateChildControls it copies paging state from another
 * PageControl found by id. It then expands placeholders in the DataFormatString template; the {6}
 * placeholder is filled by page_component, which builds first/previous/numbered/next/last entries.
 * All configurable strings live in one shared texts array that the properties expose slot by slot.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using ixdavan.BaseClasses;
using ixdavan.Utility;
using ixdavan.UrlManager;

namespace ixdavan
{
  public class PageComponent : PageControl
  {
    /// <summary>
    /// Backing store for every string property; the trailing comments give the slot each property
    /// reads and writes. Slot 11 is overwritten with its expanded form during CreateChildControls,
    /// so DataFormatString returns the expanded text after that point.
    /// </summary>
    string[] texts = {"",           // 0 : ControlTo
                     "&nbsp;",     // 1 : SplitString
                     "<span style=\"font-family: Webdings;\">7</span>",    // 2  : PreviousString
                     "<span style=\"font-family: Webdings;\">8</span>",    // 3  : NextString
                     "<span style=\"font-family: Webdings;\">9</span>",    // 4  : FirstString
                     "<span style=\"font-family: Webdings;\">:</span>",    // 5  : LastString
                     "<span style=\"color: red;\">{0}</span>",       // 6  : ThisPageStyle
                     "{0}",         // 7  : OtherPageStyle
                     "",           // 8  : LinkCss
                     "",            // 9  : SubmitAttributes
                     "",            // 10 : LinkTarget
                     "", // 11 : DataFormatString
                     ""}; // 12:FormId
    /// <summary>
    /// Link mode renders href anchors; Submit mode renders onclick calls to the __submit script
    /// that page_component registers.
    /// </summary>
    private PMode _PageMode = PMode.Link;
    public enum PMode {Link = 1, Submit = 2}
    public PMode PageMode
    {
      get {return _PageMode;}
      set {_PageMode = value;}
    }

    /// <summary>
    /// Mode1 shows a window around the current page plus pages 1-3 and the last three; Mode2 shows
    /// the fixed block of ten that contains the current page.
    /// </summary>
    private SMode _ShowMode = SMode.Mode1;
    public enum SMode {Mode1 = 1, Mode2 =2}
    public SMode ShowMode
    {
      get {return _ShowMode;}
      set {_ShowMode = value;}
    }

    /* 格式化字符串 */
    protected override void CreateChildControls()
    {
      base.CreateChildControls();
      // The array is passed by ref before any slot is read, so everything below sees whatever
      // doFormatString leaves in it.
      doFormatString(ref texts);
      // ControlTo holds the id of the PageControl whose paging state this pager mirrors.
      System.Web.UI.Control tmpCtl = Utility.Global.GetCtl(Page, this.texts[0]);
      if (tmpCtl != null)
      {
        // Direct cast: a control that is found but is not a PageControl throws
        // InvalidCastException here.
        PageControl DataControl = (PageControl)tmpCtl;
        this.PageSize = DataControl.PageSize;
        this.ThisPage = DataControl.ThisPage;
        this.TotalPage = DataControl.TotalPage;
        this.LinkUrl = DataControl.LinkUrl;
        this.ThisCount = DataControl.ThisCount;
        this.TotalCount = DataControl.TotalCount;
        this.PageMeta = DataControl.PageMeta;
        this.Bounded = true;
      }
      // If no control was found, output depends on the Bounded value already held; when it is
      // false nothing is added to Controls.
      if (this.Bounded)
      {
        // Placeholders map as {0} current page, {1} total pages, {2} this count, {3} total count,
        // {4} link url, {5} page meta, {6} pager markup, {7} page size.
        texts[11] = texts[11].Replace("{0}", this.ThisPage.ToString());
        texts[11] = texts[11].Replace("{1}", this.TotalPage.ToString());
        texts[11] = texts[11].Replace("{2}", this.ThisCount.ToString());
        texts[11] = texts[11].Replace("{3}", this.TotalCount.ToString());
        texts[11] = texts[11].Replace("{4}", this.LinkUrl);
        texts[11] = texts[11].Replace("{5}", this.PageMeta);
        // The pager is built only when the template asks for it, so in Submit mode the script is
        // registered only then. It is inserted after {0}-{5} are replaced, so its markup is not
        // rescanned for those tokens.
        if (texts[11].IndexOf("{6}") != -1)
          texts[11] = texts[11].Replace("{6}", this.page_component(this.ThisPage,this.TotalPage,this.ThisCount,this.TotalCount,this.LinkUrl,this.PageMeta,this.texts[10]));
        // Replaced after {6}, so a {7} inside the generated pager markup is also substituted.
        texts[11] = texts[11].Replace("{7}", PageSize.ToString());

        // The expanded template is emitted as a raw literal without HTML encoding.
        Controls.Add(new LiteralControl(texts[11]));
      }
    }

    /***********************************
    ******** 开始：数字间隔分页 ********
    ***********************************/
    public string page_component(int page, int all_page, int this_count, int all_count, string link_url, string page_meta, string link_target)
    {
      // Builds the pager HTML by appending to rst_str in a fixed order: first, previous, numbered
      // pages, next, last. Each anchor gets a target attribute when link_target is non-empty and a
      // class from LinkCss when that is set.
      string rst_str = "";
      int start = 0;
      int end = 0;
      // Appends the separator so that page_meta=N can be concatenated directly, e.g. list.aspx
      // becomes list.aspx?page=2 and list.aspx?a=1 becomes list.aspx?a=1&amp;page=2.
      if (link_url.IndexOf("?") == -1)
        link_url += "?";
      else
        link_url += "&amp;";
      if (this.PageMode == PMode.Submit)
      {
        string js_end = "";
        System.Web.UI.Control HtmlForm = null;
        // A FormId that is set but not found falls back to the first form on the page.
        if (this.texts[12].Length > 0)
          HtmlForm = Utility.Global.GetCtl(Page, this.texts[12]);
        if (HtmlForm == null)
          js_end = "forms[0]";
        else
          js_end = "getElementById('" + ((System.Web.UI.HtmlControls.HtmlForm)HtmlForm).UniqueID + "')";
        // The script writes the requested page into the form field named by page_meta and then
        // submits the form.
        string form = "\r\n<script type=\"text/javascript\">\r\n<!--\r\nfunction __submit(page) {\r\n  document." + js_end + "." + page_meta + ".value=page;\r\n  document." + js_end + ".submit();\r\n}\r\n//-->\r\n</script>\r\n";
        // The fixed key "submit" means only one such block is registered per page, even with
        // several pagers.
        Page.RegisterClientScriptBlock("submit", form);
      }

      // The first-page link is rendered on every page, including page 1, whenever FirstString is
      // non-empty.
      if (this.texts[4].Length > 0)
      {
        rst_str = String.Format(@"{0}<a {1}{2} title=""1""{3}>{4}</a>&nbsp;",
          new object[5] {rst_str, 
            (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
            (this._PageMode == PMode.Link) ? 
              "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=1") + "\"" : 
              "style=\"cursor: hand;\" onclick=\"__submit(1);\"",
            (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
            this.texts[4]});
      }

      // The previous link appears only past page 1 and only when PreviousString is non-empty.
      if (page > 1 && this.texts[2].Length > 0)
      {
        rst_str = String.Format(@"{0}<a {1}{2} title=""{3}""{4}>{5}</a>&nbsp;",
          new object[6] {rst_str, 
            (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
            (this._PageMode == PMode.Link) ? 
              "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + (page-1).ToString()) + "\"" : 
              "style=\"cursor: hand;\" onclick=\"__submit(" + (page-1) + ");\"",
            page-1,
            (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
            this.texts[2]});
      }

      if (this._ShowMode == SMode.Mode1)
      {
        /* 取start */
        start = (page - 1 > 0) ? page - 1 : 1;

        /* 取end */
        end = (page + 1 <= all_page) ? page + 1 : all_page;
        // On page 1 the window widens right, e.g. end 3. On the last page it widens left, e.g.
        // page 20 gives start 18.
        if (page == 1)
          end++;
        if (page == all_page)
          start--;
        // Pages 1-5 pull the window to page 1, and the last five pages pull it to the end. For
        // example, page 18 of 20 gives end 20, so no trailing block is shown.
        if (page < 6)
          start = 1;
        if (all_page - page < 5)
          end = all_page;

        /* 前 n 项 */
        if (start != 1)
        {
          // Pages 1-3 lead only when the window does not start at 1. There is no separator between
          // page 3 and the ellipsis that follows.
          for (int i=1; i<=3; i++)
          {
            rst_str = String.Format(@"{0}<a {1}{2} title=""{3}""{4}>{5}</a>",
              new object[6] {rst_str, 
                (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
                (this._PageMode == PMode.Link) ? 
                  "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + i.ToString()) + "\"" : 
                  "style=\"cursor: hand;\" onclick=\"__submit(" + i + ");\"",
                i,
                (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
                this.texts[7].Replace("{0}", i.ToString())});
            if (i != 3)
              rst_str += texts[1];
          }
          // The ellipsis is wrapped by OtherPageStyle, the same way the page numbers are.
          rst_str += this.texts[7].Replace("{0}", " ... ");
        }

        /* 中间项 */
        for (int i=start; i <= end; i ++)
        {
          // The current page is rendered through ThisPageStyle as plain text, not as a link.
          if (page == i)
            rst_str += this.texts[6].Replace("{0}", i.ToString());
          else
            rst_str = String.Format(@"{0}<a {1}{2} title=""{3}""{4}>{5}</a>",
              new object[6] {rst_str, 
                (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
                (this._PageMode == PMode.Link) ? 
                  "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + i.ToString()) + "\"" : 
                  "style=\"cursor: hand;\" onclick=\"__submit(" + i + ");\"",
                i,
                (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
                this.texts[7].Replace("{0}", i.ToString())});
          if (i != end)
            rst_str += texts[1];
        }

        // The last three pages are appended only when the window stops short of all_page.
        if (end != all_page)
        {
          rst_str += this.texts[7].Replace("{0}", " ... ");
          for (int i=all_page - 2; i <= all_page; i ++)
          {
            rst_str = String.Format(@"{0}<a {1}{2} title=""{3}""{4}>{5}</a>",
              new object[6] {rst_str, 
                (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
                (this._PageMode == PMode.Link) ? 
                  "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + i.ToString()) + "\"" : 
                  "style=\"cursor: hand;\" onclick=\"__submit(" + i + ");\"",
                i,
                (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
                this.texts[7].Replace("{0}", i.ToString())});
            if (i != all_page)
              rst_str += texts[1];
          }
        }
      }
      else if (this._ShowMode == SMode.Mode2)
      {
        // Loops over ceil(all_page/10) blocks and picks the one where i*10 < page <= (i+1)*10.
        // Page 23 of 27 gives start 21 and end 27. If no block matches, start and end stay 0 and
        // the loop below renders one entry for 0.
        for (int i=0; i < all_page / 10 + ((all_page % 10 > 0) ? 1 : 0); i++)
          if (i * 10 < page && (i + 1) * 10 >= page)
          {
            start = i * 10 + 1;
            end = (all_page <= (i + 1) * 10) ? all_page : (i + 1) * 10;
          }

        /* 现实中间的页*/
        for (int i=start; i <= end; i ++)
        {
          if (page == i)
            rst_str += this.texts[6].Replace("{0}", i.ToString());
          else
            rst_str = String.Format(@"{0}<a {1}{2} title=""{3}""{4}>{5}</a>",
              new object[6] {rst_str, 
                (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
                (this._PageMode == PMode.Link) ? 
                  "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + i.ToString()) + "\"" : 
                  "style=\"cursor: hand;\" onclick=\"__submit(" + i + ");\"",
                i,
                (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
                this.texts[7].Replace("{0}", i.ToString())});
          if (i != end)
            rst_str += texts[1];
        }
      }

      /* 后一页 */
      if (page < all_page && this.texts[3].Length > 0)
      {
        // The next link appears only before the last page and only when NextString is non-empty.
        rst_str = String.Format(@"{0}&nbsp;<a {1}{2} title=""{3}""{4}>{5}</a>",
          new object[6] {rst_str,
            (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
            (this._PageMode == PMode.Link) ? 
              "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + (page+1).ToString()) + "\"" : 
              "style=\"cursor: hand;\" onclick=\"__submit(" + (page+1) + ");\"",
            page+1,
            (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
            texts[3]});
      }

      // Like the first link, the last link is rendered whenever LastString is set, even on the
      // last page.
      if (this.texts[5].Length > 0)
      {
        rst_str = String.Format(@"{0}&nbsp;<a {1}{2} title=""{3}""{4}>{5}</a>",
          new object[6] {rst_str,
            (link_target.Length > 0) ? " target=\"" + link_target + "\" " : "", 
            (this._PageMode == PMode.Link) ? 
              "href=\"" + UrlManager.ForumUrlManager.getNavigateUrl(link_url + page_meta + "=" + all_page.ToString()) + "\"" : 
              "style=\"cursor: hand;\" onclick=\"__submit(" + all_page + ");\"",
            all_page,
            (this.texts[8].Length > 0) ? " class=\"" + this.texts[8] + "\"" : "",
            texts[5]});
      }
      return rst_str;
    }
    /*********************************
     ************* 结束 **************
     ********** 数字间隔分页 *********
     *********************************/

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("留空表示 Paging 组件独立使用, 非留空表示与 PageControl 控制集绑定.")]
    public string DataFormatString
    {
      // The template for the whole output; only the {0}-{7} tokens listed in CreateChildControls
      // are replaced. An empty template produces an empty literal.
      get { return this.texts[11]; }
      set { this.texts[11] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("该组件应该对应的 PageControl 控制集.")]
    public string ControlTo
    {
      get { return this.texts[0]; }
      set { this.texts[0] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("当前页的 CSS 类样式集.")]
    public string ThisPageStyle
    {
      // {0} is replaced with the current page number.
      get { return this.texts[6]; }
      set { this.texts[6] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("其他页的 CSS 类样式集.")]
    public string OtherPageStyle
    {
      // {0} is replaced with a page number, or with " ... " for the ellipsis.
      get { return this.texts[7]; }
      set { this.texts[7] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("页面间的分隔字符.")]
    public string SplitString
    {
      // Inserted only between numbered entries; the first, previous, next and last links use a
      // fixed &nbsp; instead.
      get { return this.texts[1]; }
      set { this.texts[1] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("上一页的显示字符")]
    public string PreviousString
    {
      get { return this.texts[2]; }
      set { this.texts[2] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("下一页的显示字符.")]
    public string NextString
    {
      get { return this.texts[3]; }
      set { this.texts[3] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("首页的显示字符")]
    public string FirstString
    {
      get { return this.texts[4]; }
      set { this.texts[4] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("末页的显示字符")]
    public string LastString
    {
      get { return this.texts[5]; }
      set { this.texts[5] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("链接到别的页面时的类样式.")]
    public string LinkCss
    {
      get { return this.texts[8]; }
      set { this.texts[8] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("点击页面按钮时触发的属性.")]
    public string SubmitAttributes
    {
      get { return this.texts[9]; }
      set { this.texts[9] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("连接到的目标目标框架.(_blank, _parent 等)")]
    public string LinkTarget
    {
      // Copied into a target attribute on every anchor when non-empty.
      get { return this.texts[10]; }
      set { this.texts[10] = value; }
    }

    [Bindable(false), Category("Appearance"), DefaultValue(""), Description("表单的 Id 属性.")]
    public string FormId
    {
      // The id of the form that the Submit-mode script posts; when it is empty, the script uses
      // document.forms[0].
      get { return this.texts[12]; }
      set { this.texts[12] = value; }
    }

  }
}
