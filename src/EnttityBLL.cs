/*
 * A concrete business class whose entity constructor passes the entity on to its base.
 */
using JALDERO.DBModule;

namespace JALDERO.Bussiness
{
    public class EnttityBLL:BaseBussnies
    {
        public EnttityBLL()
        { 
        }

        public EnttityBLL(BaseEntity obj)
            : base(obj)
        {
        }
    }
}
