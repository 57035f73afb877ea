namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// <see cref="DataScheme"/>定义语言扩展。
    /// </summary>
    public static class DataSchemeExtension
    {
        /// <summary>
        /// 为数据库设置注释，并返回当前数据库定义。
        /// </summary>
        /// <param name="database">当前数据库定义。</param>
        /// <param name="comment">注释信息。</param>
        /// <returns>返回当前数据库定义。</returns>
        public static DatabaseDefinition SetComment(this DatabaseDefinition database, string comment)
        {
            // Assigns the comment in place and returns the same instance, so calls can be chained
            // while building a definition.
            database.Comment = comment;
            return database;
        }

        /// <summary>
        /// 为模式设置注释，并返回当前模式定义。
        /// </summary>
        /// <param name="schema">当前模式定义。</param>
        /// <param name="comment">注释信息。</param>
        /// <returns>返回当前模式定义。</returns>
        public static SchemaDefinition SetComment(this SchemaDefinition schema, string comment)
        {
            // Same chaining pattern as the database overload: the schema is changed in place and
            // returned.
            schema.Comment = comment;
            return schema;
        }

        /// <summary>
        /// 为数据表设置注释，并返回当前数据表定义。
        /// </summary>
        /// <param name="table">当前数据表定义。</param>
        /// <param name="comment">注释信息。</param>
        /// <returns>返回当前数据表定义。</returns>
        public static TableDefinition SetComment(this TableDefinition table, string comment)
        {
            // The table is changed in place, and the same reference is returned for chaining.
            table.Comment = comment;
            return table;
        }

        /// <summary>
        /// 为列设置注释，并返回当前列定义。
        /// </summary>
        /// <param name="column">当前列定义。</param>
        /// <param name="comment">注释信息。</param>
        /// <returns>返回当前列定义。</returns>
        public static ColumnDefinition SetComment(this ColumnDefinition column, string comment)
        {
            // The column is changed in place, and the same reference is returned for chaining.
            column.Comment = comment;
            return column;
        }

        /// <summary>
        /// 为外键关系设置注释，并返回当前外键关系定义。
        /// </summary>
        /// <param name="relation">当前外键关系定义。</param>
        /// <param name="comment">注释信息。</param>
        /// <returns>返回当前外键关系定义。</returns>
        public static RelationDefinition SetComment(this RelationDefinition relation, string comment)
        {
            // The relation is changed in place, and the same reference is returned for chaining.
            relation.Comment = comment;
            return relation;
        }

        /// <summary>
        /// 设置虚拟表主键约束。
        /// </summary>
        /// <param name="table">当前虚拟表定义。</param>
        /// <param name="name">约束名称。</param>
        /// <param name="column">约束包含的列定义。</param>
        /// <param name="ordering">主键列顺序（生序或者降序）。默认为生序。</param>
        /// <returns>返回当前虚拟表定义。</returns>
        public static VirtualTableDefinition SetPrimaryKey(this VirtualTableDefinition table, string name, ColumnDefinition column, Ordering ordering = Ordering.Ascent, string comment = null)
        {
            // Replaces any existing primary key with a new one that holds exactly this one column.
            // Columns added earlier through AddPrimaryKeyColumn are dropped.
            table.PrimaryKey = new PrimaryKeyDefinition(name, new PrimaryKeyMember(column, ordering), comment);
            return table;
        }

        /// <summary>
        /// 设置虚拟表主键约束。
        /// </summary>
        /// <param name="table">当前虚拟表定义。</param>
        /// <param name="name">约束名称。</param>
        /// <param name="members">约束包含的主键成员。</param>
        /// <returns>返回当前虚拟表定义。</returns>
        public static VirtualTableDefinition SetPrimaryKey(this VirtualTableDefinition table, string name, PrimaryKeyMember[] members, string comment)
        {
            // Replaces any existing primary key outright. The member order given here becomes the
            // key's column order.
            table.PrimaryKey = new PrimaryKeyDefinition(name, members, comment);
            return table;
        }

        /// <summary>
        /// 为虚拟表主键添加主键列。
        /// </summary>
        /// <param name="table">当前虚拟表定义。</param>
        /// <param name="column">主键列定义。</param>
        /// <param name="ordering">主键列顺序（生序或者降序）。默认为生序。</param>
        /// <returns>返回当前虚拟表定义。</returns>
        public static VirtualTableDefinition AddPrimaryKeyColumn(this VirtualTableDefinition table, ColumnDefinition column, Ordering ordering = Ordering.Ascent, string comment = null)
        {
            // The first call creates the key and names it from the table, so a table named Orders
            // gets "PK_Orders". The comment is only used on this first call.
            if (table.PrimaryKey == null)
            {
                table.PrimaryKey = new PrimaryKeyDefinition("PK_" + table.Name, new PrimaryKeyMember(column, ordering), comment);
            }
            else
            {
                // Later calls append to the existing key, so the call order decides the key's
                // column order. The name, and any comment given here, are ignored.
                table.PrimaryKey.AddColumn(column, ordering);
            }
            return table;
        }
    }
}
