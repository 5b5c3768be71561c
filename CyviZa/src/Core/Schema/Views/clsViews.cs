/*
 * Seeds the views table with two default entries for service code S3 when it is empty: S3_AA
 * active and S3_AB inactive. Returns true when the table already has rows or both inserts succeed,
 * and false on any exception.
 */
using System.Linq;

using Modelo.Views;

namespace Core.Schema.Views
{
    public class clsViews
    {
        public bool setViews()
        {
            try
            {
                if (ViewsDatabase.GetDatabase().GetAll().Count() == 0)
                {

                    ViewsTable views_1 = new ViewsTable();
                    views_1.Code_Service = "S3";
                    views_1.Code_View = "S3_AA";
                    views_1.Active = true;
                    ViewsDatabase.GetDatabase().Insert(views_1);

                    ViewsTable views_2 = new ViewsTable();
                    views_2.Code_Service = "S3";
                    views_2.Code_View = "S3_AB";
                    views_2.Active = false;
                    ViewsDatabase.GetDatabase().Insert(views_2);


                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
