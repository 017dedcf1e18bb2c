/*
 * Typed DataSet for the skin configuration. Its three tables, SkinCollection, Skin and SkinCSS,
 * are joined by two nested relations, so XML reads and writes nest each skin under its collection
 * and each CSS entry under its skin. The links run through hidden integer key columns made by
 * KeyColumn, which are auto-numbered in the parent table and plain in the child. Skin and SkinCSS
 * are keyed by Name, which enables the FindByName lookups and rejects duplicate names. Each table
 * overrides row creation so NewRow returns its typed row, whose properties read and write columns
 * through the table's column fields.
 */
using System;
using System.Data;

namespace ixdavan.Utility
{
	/// <summary>
	/// 皮肤配置文件(skinconfig_path)的强类型 DataSet：
	/// SkinCollection (DefaultSkin, AdminSkin) -> Skin -> SkinCSS，均为嵌套关系
	/// </summary>
	public class SkinConfiguration : DataSet
	{
		private SkinCollectionDataTable tableSkinCollection;
		private SkinDataTable tableSkin;
		private SkinCSSDataTable tableSkinCSS;
		private DataRelation relationSkinCollection_Skin;
		private DataRelation relationSkin_SkinCSS;

		public SkinConfiguration() {
			this.DataSetName = "SkinConfiguration";

			// The tables are added before the relations because Relations.Add needs both tables in
			// the same DataSet.
			this.tableSkinCollection = new SkinCollectionDataTable();
			this.Tables.Add(this.tableSkinCollection);
			this.tableSkin = new SkinDataTable();
			this.Tables.Add(this.tableSkin);
			this.tableSkinCSS = new SkinCSSDataTable();
			this.Tables.Add(this.tableSkinCSS);

			// The DataRelation constructor also creates a unique constraint on the parent key and
			// a foreign key on the child. Nested makes ReadXml fill the child's SkinCollection_Id
			// from the enclosing element.
			this.relationSkinCollection_Skin = new DataRelation("SkinCollection_Skin", this.tableSkinCollection.SkinCollection_IdColumn, this.tableSkin.SkinCollection_IdColumn);
			this.relationSkinCollection_Skin.Nested = true;
			this.Relations.Add(this.relationSkinCollection_Skin);

			// The typed rows use these relation names as keys into ParentRelations and
			// ChildRelations, so renaming one breaks those accessors.
			this.relationSkin_SkinCSS = new DataRelation("Skin_SkinCSS", this.tableSkin.Skin_IdColumn, this.tableSkinCSS.Skin_IdColumn);
			this.relationSkin_SkinCSS.Nested = true;
			this.Relations.Add(this.relationSkin_SkinCSS);
		}

		public SkinCollectionDataTable SkinCollection {
			get {
				return this.tableSkinCollection;
			}
		}

		public SkinDataTable Skin {
			get {
				return this.tableSkin;
			}
		}

		public SkinCSSDataTable SkinCSS {
			get {
				return this.tableSkinCSS;
			}
		}

		/// <summary>
		/// 关系键列：自动编号，不写入 XML
		/// </summary>
		private static DataColumn KeyColumn(string name, bool autoIncrement) {
			// MappingType.Hidden keeps the column out of the XML. Parent keys auto-increment and
			// are unique and non-null. Child keys, made with false, are plain nullable ints filled
			// through the relation.
			DataColumn column = new DataColumn(name, typeof(int), null, MappingType.Hidden);
			if (autoIncrement) {
				column.AutoIncrement = true;
				column.AllowDBNull = false;
				column.Unique = true;
			}
			return column;
		}

		#region SkinCollection
		public class SkinCollectionDataTable : DataTable
		{
			private DataColumn columnDefaultSkin;
			private DataColumn columnAdminSkin;
			private DataColumn columnSkinCollection_Id;

			/// <summary>
			/// DefaultSkin and AdminSkin are element columns. SkinCollectionRow has no typed
			/// accessors, so callers must use the column names.
			/// </summary>
			internal SkinCollectionDataTable() : base("SkinCollection") {
				this.columnDefaultSkin = new DataColumn("DefaultSkin", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnDefaultSkin);
				this.columnAdminSkin = new DataColumn("AdminSkin", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnAdminSkin);
				this.columnSkinCollection_Id = KeyColumn("SkinCollection_Id", true);
				this.Columns.Add(this.columnSkinCollection_Id);
			}

			internal DataColumn SkinCollection_IdColumn {
				get {
					return this.columnSkinCollection_Id;
				}
			}

			/// <summary>
			/// Casts the row at index; an index past the row count throws as DataRowCollection
			/// does.
			/// </summary>
			public SkinCollectionRow this[int index] {
				get {
					return (SkinCollectionRow)this.Rows[index];
				}
			}

			/// <summary>
			/// This override and GetRowType make every new or loaded row a typed row, so the casts
			/// in the indexers and Find methods hold.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
				return new SkinCollectionRow(builder);
			}

			protected override Type GetRowType() {
				return typeof(SkinCollectionRow);
			}
		}

		public class SkinCollectionRow : DataRow
		{
			internal SkinCollectionRow(DataRowBuilder rb) : base(rb) {
			}
		}
		#endregion

		#region Skin
		public class SkinDataTable : DataTable
		{
			private DataColumn columnName;
			private DataColumn columnInfo;
			private DataColumn columnPath;
			private DataColumn columnCSS;
			private DataColumn columnVisible;
			private DataColumn columnCultureInfo;
			private DataColumn columnIsUrlReWrite;
			private DataColumn columnSkin_Id;
			private DataColumn columnSkinCollection_Id;

			internal SkinDataTable() : base("Skin") {
				this.columnName = new DataColumn("Name", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnName);
				this.columnInfo = new DataColumn("Info", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnInfo);
				this.columnPath = new DataColumn("Path", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnPath);
				this.columnCSS = new DataColumn("CSS", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnCSS);
				this.columnVisible = new DataColumn("Visible", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnVisible);
				this.columnCultureInfo = new DataColumn("CultureInfo", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnCultureInfo);
				this.columnIsUrlReWrite = new DataColumn("IsUrlReWrite", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnIsUrlReWrite);
				this.columnSkin_Id = KeyColumn("Skin_Id", true);
				this.Columns.Add(this.columnSkin_Id);
				this.columnSkinCollection_Id = KeyColumn("SkinCollection_Id", false);
				this.Columns.Add(this.columnSkinCollection_Id);
				// Name is the primary key, so adding a second skin with the same name throws
				// ConstraintException, and FindByName can use Rows.Find.
				this.PrimaryKey = new DataColumn[] {this.columnName};
			}

			internal DataColumn NameColumn { get { return this.columnName; } }
			internal DataColumn InfoColumn { get { return this.columnInfo; } }
			internal DataColumn PathColumn { get { return this.columnPath; } }
			internal DataColumn CSSColumn { get { return this.columnCSS; } }
			internal DataColumn VisibleColumn { get { return this.columnVisible; } }
			internal DataColumn CultureInfoColumn { get { return this.columnCultureInfo; } }
			internal DataColumn IsUrlReWriteColumn { get { return this.columnIsUrlReWrite; } }
			internal DataColumn Skin_IdColumn { get { return this.columnSkin_Id; } }
			internal DataColumn SkinCollection_IdColumn { get { return this.columnSkinCollection_Id; } }

			public SkinRow FindByName(string Name) {
				// Rows.Find returns null when no row has that name.
				return (SkinRow)this.Rows.Find(new object[] {Name});
			}

			public SkinRow NewSkinRow() {
				return (SkinRow)this.NewRow();
			}

			/// <summary>
			/// NewSkinRow only creates a detached row; the row joins the table only through
			/// AddSkinRow.
			/// </summary>
			public void AddSkinRow(SkinRow row) {
				this.Rows.Add(row);
			}

			public void RemoveSkinRow(SkinRow row) {
				this.Rows.Remove(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
				return new SkinRow(builder);
			}

			protected override Type GetRowType() {
				return typeof(SkinRow);
			}
		}

		public class SkinRow : DataRow
		{
			private SkinDataTable tableSkin;

			internal SkinRow(DataRowBuilder rb) : base(rb) {
				// The owning table is cached so each property reads its column field. Reading a
				// column that holds DBNull fails the string cast with InvalidCastException.
				this.tableSkin = (SkinDataTable)this.Table;
			}

			public string Name {
				get { return (string)this[this.tableSkin.NameColumn]; }
				set { this[this.tableSkin.NameColumn] = value; }
			}

			public string Info {
				get { return (string)this[this.tableSkin.InfoColumn]; }
				set { this[this.tableSkin.InfoColumn] = value; }
			}

			public string Path {
				get { return (string)this[this.tableSkin.PathColumn]; }
				set { this[this.tableSkin.PathColumn] = value; }
			}

			public string CSS {
				get { return (string)this[this.tableSkin.CSSColumn]; }
				set { this[this.tableSkin.CSSColumn] = value; }
			}

			public string Visible {
				get { return (string)this[this.tableSkin.VisibleColumn]; }
				set { this[this.tableSkin.VisibleColumn] = value; }
			}

			public string CultureInfo {
				get { return (string)this[this.tableSkin.CultureInfoColumn]; }
				set { this[this.tableSkin.CultureInfoColumn] = value; }
			}

			public string IsUrlReWrite {
				get { return (string)this[this.tableSkin.IsUrlReWriteColumn]; }
				set { this[this.tableSkin.IsUrlReWriteColumn] = value; }
			}

			public SkinCollectionRow SkinCollectionRow {
				// Parent link via the SkinCollection_Skin relation; setting it writes the parent's
				// key into this row's hidden SkinCollection_Id.
				get { return (SkinCollectionRow)this.GetParentRow(this.Table.ParentRelations["SkinCollection_Skin"]); }
				set { this.SetParentRow(value, this.Table.ParentRelations["SkinCollection_Skin"]); }
			}

			public SkinCSSRow[] GetSkinCSSRows() {
				// Copies the untyped child rows into a typed array; a skin with no CSS rows yields
				// an empty array.
				DataRow[] rows = this.GetChildRows(this.Table.ChildRelations["Skin_SkinCSS"]);
				SkinCSSRow[] cssRows = new SkinCSSRow[rows.Length];
				rows.CopyTo(cssRows, 0);
				return cssRows;
			}
		}
		#endregion

		#region SkinCSS
		public class SkinCSSDataTable : DataTable
		{
			private DataColumn columnName;
			private DataColumn columnInfo;
			private DataColumn columnPath;
			private DataColumn columnSkin_Id;

			internal SkinCSSDataTable() : base("SkinCSS") {
				this.columnName = new DataColumn("Name", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnName);
				this.columnInfo = new DataColumn("Info", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnInfo);
				this.columnPath = new DataColumn("Path", typeof(string), null, MappingType.Element);
				this.Columns.Add(this.columnPath);
				// Skin_Id here is the non-incrementing child key that ties each CSS row to its
				// skin.
				this.columnSkin_Id = KeyColumn("Skin_Id", false);
				this.Columns.Add(this.columnSkin_Id);
				// CSS 名称在所有皮肤中唯一 (kSkin.editCSS/delCSS 只按名称查找)
				this.PrimaryKey = new DataColumn[] {this.columnName};
			}

			internal DataColumn NameColumn { get { return this.columnName; } }
			internal DataColumn InfoColumn { get { return this.columnInfo; } }
			internal DataColumn PathColumn { get { return this.columnPath; } }
			internal DataColumn Skin_IdColumn { get { return this.columnSkin_Id; } }

			public SkinCSSRow FindByName(string Name) {
				return (SkinCSSRow)this.Rows.Find(new object[] {Name});
			}

			public SkinCSSRow NewSkinCSSRow() {
				return (SkinCSSRow)this.NewRow();
			}

			public void AddSkinCSSRow(SkinCSSRow row) {
				this.Rows.Add(row);
			}

			public void RemoveSkinCSSRow(SkinCSSRow row) {
				this.Rows.Remove(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
				return new SkinCSSRow(builder);
			}

			protected override Type GetRowType() {
				return typeof(SkinCSSRow);
			}
		}

		public class SkinCSSRow : DataRow
		{
			private SkinCSSDataTable tableSkinCSS;

			internal SkinCSSRow(DataRowBuilder rb) : base(rb) {
				// Same caching as SkinRow; the string getters fail on DBNull the same way.
				this.tableSkinCSS = (SkinCSSDataTable)this.Table;
			}

			public string Name {
				get { return (string)this[this.tableSkinCSS.NameColumn]; }
				set { this[this.tableSkinCSS.NameColumn] = value; }
			}

			public string Info {
				get { return (string)this[this.tableSkinCSS.InfoColumn]; }
				set { this[this.tableSkinCSS.InfoColumn] = value; }
			}

			public string Path {
				get { return (string)this[this.tableSkinCSS.PathColumn]; }
				set { this[this.tableSkinCSS.PathColumn] = value; }
			}

			public SkinRow SkinRow {
				// Returns the owning skin, or null if the row is not linked to one.
				get { return (SkinRow)this.GetParentRow(this.Table.ParentRelations["Skin_SkinCSS"]); }
				set { this.SetParentRow(value, this.Table.ParentRelations["Skin_SkinCSS"]); }
			}
		}
		#endregion
	}
}
