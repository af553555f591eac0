using JALDERO.DBModule;
using JALDERO.Common;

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
