/*
 * Adds insert hooks to the base entity logic: the parameterless Insert runs BeforeInsert, saves
 * the held entity through the base class, then runs AfterInsert only if the save reported success.
 */
using JALDERO.DBModule;

namespace JALDERO.Bussiness
{
	public class RuleBLL : BaseBussnies
	{
		#region CURD
		
		public RuleBLL()
		{
		}
		
        public override bool Insert()
        {
            try
            {
                this.BeforeInsert();
                var inserted = base.Insert();
                if (inserted)
                {
                    this.AfterInsert();
                }

                return inserted;
            }
            catch
            {
                // Any exception from BeforeInsert, the save or AfterInsert becomes false here, and
                // no message is kept.
                return false;
            }
        }

		public void BeforeInsert()
		{
		}
		
		public void AfterInsert()
		{
		}
		
		public void BeforeUpdate()
		{
		}
		
		public void AfterUpdate()
		{
		}

	    #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleBLL"/> class.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public RuleBLL(BaseEntity obj)
            : base(obj)
        {

        }

	}
}
