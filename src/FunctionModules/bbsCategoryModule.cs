/*
 * Loads board categories from Config.Instance.Const_String[42], a '|'-separated list of
 * "ID$Name$ForumID" entries, into a list that can be filtered by forum. Add, Update and Delete
 * rewrite that shared config string and then save it to the database by storing the full
 * GetSettingsString result in torralin_Config.Forum_Settings. Each of them returns true only when
 * that UPDATE affects at least one row. _Items is filled once, in the constructor, so lookups see
 * the string as it was when this instance was built.
 */
using System;
using System.Collections;
using ixdavan.Components;
using ixdavan.Utility;
namespace ixdavan.FunctionModules
{
	/// <summary>
	/// 功能：版面模块管理器
	/// </summary>
	public class bbsCategoryModule
	{
		#region 类成员字段
		/// <summary>
		/// Category objects parsed in the constructor, in the same order as their entries in the
		/// config string.
		/// </summary>
		private ArrayList _Items;
		#endregion
		#region 构造函数
		/// <summary>
		/// 构造版面管理器
		/// </summary>
		public bbsCategoryModule() : this(0){}
		/// <param name="ForumID">如果要获取指定论坛的分类，请填写论坛ID。</param>
		public bbsCategoryModule(int ForumID)
		{
			this._Items = new ArrayList();
			//获取变量并分解
			string[] _cat_items = Config.Instance.Const_String[42].Split('|');
			foreach (string item_str in _cat_items)
			{
				try
				{
					//分解
					string[] _tItem = item_str.Split('$');
					// ForumID 0 keeps every entry, a negative ForumID keeps none, and a positive
					// one keeps only entries whose third field equals it.
					if (ForumID != 0 && (ForumID <= 0 || int.Parse(_tItem[2]) != ForumID)) continue;
					// An entry with fewer than three fields or a non-numeric ID throws here, and
					// the empty catch skips it silently.
					Category _TempItem = new Category(int.Parse(_tItem[0]), _tItem[1], int.Parse(_tItem[2]));
					this._Items.Add(_TempItem);
				}
				catch
				{
				}
			}
		}

		#endregion
		#region 方法
		/// <summary>
		/// 添加版面.
		/// </summary>
		/// <param name="c">要添加的版面对象.</param>
		public bool Add(Category c)
		{
			int _NewID = 0;
			//计算版面id
			foreach (Category item in this._Items)
			{
				// The new ID is one more than the highest ID in the same forum; with IDs 2 and 5
				// in forum 3 the result is 6, and a forum with no categories gets 1.
				if (item.ForumID == c.ForumID && item.ID > _NewID)
					_NewID = item.ID;
			}
			_NewID++;
			c.ID = _NewID;
			if (Config.Instance.Const_String[42].Length != 0)
				Config.Instance.Const_String[42] = Config.Instance.Const_String[42] + "|" + c.ID + "$" + c.Name + "$" + c.ForumID;
			else
				Config.Instance.Const_String[42] = c.ID + "$" + c.Name + "$" + c.ForumID;
			object[][] Param_Array_ = new object[1][] { new object[3] { "@Forum_Settings", (int)SqlType.NText, GetSettingsString() } };
			if (Utility.SqlProvider.createInstance().query_none("UPDATE torralin_Config SET Forum_Settings=@Forum_Settings", Param_Array_, "ixdavan_A_ChgTableConst") > 0) return true; else return false;
		}
		/// <summary>
		/// 更新版面.
		/// </summary>
		/// <param name="c">要更新的版面对象.</param>
		public bool Update(Category c)
		{
			int ID = c.ID;
			Category cAct = this[ID, c.ForumID];
			if (cAct == null)
				return false;
			// Adding '|' at both ends lets the exact entry match even when it is first or last;
			// c.NewID is written, so the stored ID can change.
			Config.Instance.Const_String[42] = ("|" + Config.Instance.Const_String[42] + "|").Replace("|" + cAct.ID + "$" + cAct.Name + "$" + cAct.ForumID + "|", "|" + c.NewID + "$" + c.Name + "$" + c.ForumID + "|").Trim('|');
			object[][] Param_Array_ = new object[1][] { new object[3] { "@Forum_Settings", (int)SqlType.NText, GetSettingsString() } };
			int ret = Utility.SqlProvider.createInstance().query_none("UPDATE torralin_Config SET Forum_Settings=@Forum_Settings", Param_Array_, "ixdavan_A_ChgTableConst");
			if (ret > 0)
				return true;
			return false;
		}
		/// <summary>
		/// 删除版面.
		/// </summary>
		/// <param name="c">要删除的版面对象.</param>
		public bool Delete(Category c)
		{
			Category cAct = null;
			// No break, so the last matching item wins.
			foreach (Category item in this._Items)
			{
				if (item.ID == c.ID && item.ForumID == c.ForumID)
				{
					cAct = item;
				}
			}
			if (cAct == null)
				return false;
			// For "1$a$2|3$b$2", deleting 1 gives "|3$b$2|", and the trims below leave "3$b$2".
			Config.Instance.Const_String[42] = ("|" + Config.Instance.Const_String[42] + "|").Replace("|" + cAct.ID + "$" + cAct.Name + "$" + cAct.ForumID + "|", "|");
			Config.Instance.Const_String[42] = Config.Instance.Const_String[42].Replace("||", "|");
			if (Config.Instance.Const_String[42].StartsWith("|"))
				Config.Instance.Const_String[42] = Config.Instance.Const_String[42].Remove(0, 1);
			if (Config.Instance.Const_String[42].EndsWith("|"))
				Config.Instance.Const_String[42] = Config.Instance.Const_String[42].Remove(Config.Instance.Const_String[42].Length - 1, 1);
			object[][] Param_Array_ = new object[1][] { new object[3] { "@Forum_Settings", (int)SqlType.NText, GetSettingsString() } };
			int ret = Utility.SqlProvider.createInstance().query_none("UPDATE torralin_Config SET Forum_Settings=@Forum_Settings", Param_Array_, "ixdavan_A_ChgTableConst");
			if (ret > 0)
				return true;
			return false;
		}
		/// <summary>
		/// 生成要保存的完整设置字符串.
		/// </summary>
		internal static string GetSettingsString()
		{
			Config cfg = Config.Instance;
			// These 29 values are joined in a fixed order, so each value's position is its place
			// in the saved string; Const_Int[0] is divided by 1024 using integer division.
			object[] parts = new object[]
			{
				cfg.Const_Int[3], cfg.Const_Int[10], cfg.Const_Int[9], cfg.Const_Int[4], cfg.Const_Int[5],
				cfg.Const_Int[6], cfg.Const_Int[7], cfg.Const_Int[8], cfg.Const_String[9], cfg.Const_String[14],
				cfg.Const_Int[24], cfg.Const_String[24], cfg.Const_Int[20], cfg.Const_Int[21], cfg.Const_String[33],
				cfg.Const_Int[18], cfg.Const_Int[22], cfg.Const_Int[23], cfg.Const_String[12], cfg.Const_Int[25],
				cfg.Const_String[0], cfg.Const_String[42], cfg.Const_Int[0] / 1024, cfg.Const_Int[28], cfg.Const_Int[29],
				cfg.Const_Int[30], cfg.Const_Int[31], cfg.Const_Int[32], cfg.Const_Int[33]
			};
			return string.Join("|||", parts);
		}
		/// <summary>
		/// 通过ID获取一个版面对象.
		/// </summary>
		/// <param name="ID">版面ID.</param>
		public Category this[int ID]
		{
			get
			{
				return this[ID, 0];
			}
		}
		/// <summary>
		/// 通过ID获取一个在特定论坛上的版面对象.
		/// </summary>
		/// <param name="ID">版面ID.</param>
		/// <param name="ForumID">论坛ID.</param>
		/// <returns></returns>
		public Category this[int ID, int ForumID]
		{
			get
			{
				foreach (Category item in this._Items)
				{
					// Returns the first match; a negative ForumID never matches, so the result is
					// null.
					if (ForumID == 0)
					{
						if (item.ID == ID) return item;
					}
					else if (ForumID > 0)
					{
						if (item.ID == ID && item.ForumID == ForumID) return item;
					}
				}
				return null;
			}
		}
		#endregion
		#region 属性
		/// <summary>
		/// 获取版面列表.
		/// </summary>
		public ArrayList Items
		{
			get
			{
				// Returns the live list, not a copy, so changes made by callers affect this
				// instance.
				return _Items;
			}
		}
		#endregion
	}
}
