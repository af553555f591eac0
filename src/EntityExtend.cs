/*
 * Extension methods that read table metadata from a BaseEntity. For most entities, the
 * TableAttribute on the class supplies the table name and the key field name, and reflection then
 * reads the key property's value. A DataTableBaseEntity instead reports its own table name, gets
 * its key name through a BaseBussnies lookup and supplies values from its field value list.
 */
using System;
using JALDERO.DBModule;
using JALDERO.Common;

namespace JALDERO.Bussiness
{
    /// <summary>
    /// BaseEntity的扩展
    /// </summary>
    public static class EntityExtend
    {
        /// <summary>
        /// Reads the property named by the Guid of the first TableAttribute on the entity's class.
        /// If there is no such attribute, or if reading throws, the result is a boxed int 0 rather
        /// than null.
        /// </summary>
        public static object getGuid(this BaseEntity entity)
        {
            Type t = entity.GetType();
            try
            {
                 
                object[] customAttributes = t.GetCustomAttributes(true);
                foreach (Attribute attr in customAttributes)
                {
                    TableAttribute tableAttr = attr as TableAttribute;
                    if (null != tableAttr)
                    {
                        return Globals.GetPropertyValue(entity, tableAttr.Guid);
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        public static string getKey(this BaseEntity entity)
        {
            // For a DataTableBaseEntity, the key name comes from BaseBussnies.GetTableKey for its
            // table. Other entities use the first TableAttribute's Guid, or an empty string when
            // there is none.
            if (entity is JALDERO.DBModule.DataTableBaseEntity)
            {
                JALDERO.Bussiness.BaseBussnies bll = new JALDERO.Bussiness.BaseBussnies(entity);
                return bll.GetTableKey(entity.getTableName());
            }
            else
            {
                Type t = entity.GetType();
                foreach (Attribute attr in t.GetCustomAttributes(true))
                {
                    JALDERO.DBModule.TableAttribute tableAttr = attr as JALDERO.DBModule.TableAttribute;
                    if (null != tableAttr)
                    {
                        return tableAttr.Guid;
                    }
                }
                return "";
            }
        }

        public static string getTableName(this BaseEntity entity)
        {
            if (entity is JALDERO.DBModule.DataTableBaseEntity)
            {
                return entity.GetTableName();
            }
            else
            {
                Type t = entity.GetType();
                foreach (Attribute attr in t.GetCustomAttributes(true))
                {
                    JALDERO.DBModule.TableAttribute tableAttr = attr as JALDERO.DBModule.TableAttribute;
                    if (null != tableAttr)
                    {
                        return tableAttr.TableName;
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// 获取当前主键的值
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static Guid? GetKeyFieldValue(this BaseEntity entity)
        {
            // The value is returned as Guid?, so a key holding any non-Guid value, such as an int,
            // comes back as null.
            if (entity is JALDERO.DBModule.DataTableBaseEntity)
            {
                return (entity as JALDERO.DBModule.DataTableBaseEntity).GetFieldValueList()[entity.getKey()] as Guid?;
            }
            else
                return Globals.GetPropertyValue(entity, entity.getKey()) as Guid?;
        }

        /// <summary>
        /// 加载子实体
        /// </summary>
        /// <param name="entity"></param>
        public static void LoadDetailData(this BaseEntity entity)
        { 
        
        }
    }
   
}
