/*
 * Configures the MVC application at startup: Application_Start registers areas, points the Entity
 * Framework default connection factory at a LocalDB SQL Server instance, then installs the global
 * error filter and the default route table.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace MvcApplication1
{
    // 注意: 有关启用 IIS6 或 IIS7 经典模式的说明，
    // 请访问 http://go.microsoft.com/?LinkId=9394801
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd resources are excluded from routing so they reach their own
            // handlers instead of a controller.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // A URL such as Task/Edit/5 maps to controller Task, action Edit, id 5; an empty path
            // falls back to Home/Index with no id.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            //指定linqdb连接
            Database.DefaultConnectionFactory = new SqlConnectionFactory("Data Source=(localdb)\\v11.0; Integrated Security=True; MultipleActiveResultSets=True");
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
