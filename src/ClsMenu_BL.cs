/*
 * Builds the HTML navigation menu for a user from two data-access queries. MenuBL reads the
 * top-level options. For each option it appends a nav-header list item whose nested submenu list
 * holds links from the submenu query, keyed by that option's ID_OPCION. The markup is collected in
 * the public menu field, which MenuBL returns.
 */
using System;
using System.Data;
using GARTALIO_BE;   
using GARTALIO_DA;  
using System.Net.Http;
using Newtonsoft.Json;

namespace TALLETIA
{
    public class ClsMenu_BL
    {
        public bool ObtenermenuPrincipalBL(ref DataTable oData, string pCodusuario)
        {
            return new ClsMenu_DA().ObtenermenuPrincipal_DA(ref oData, pCodusuario);
        }
        public bool ObtenerSubmenuPrincipalBL(ref DataTable oData, string pCodusuario, int orden)
        {
            return new ClsMenu_DA().ObtenerSubmenuPrincipal_DA(ref oData, pCodusuario, orden);
        }
        public string MenuBL(string pcodusuario)
        {
            DataTable Data = new DataTable();
            ObtenermenuPrincipalBL(ref Data, pcodusuario);
            foreach (DataRow row in Data.Rows)
            {
                string idopcion = row["ID_OPCION"].ToString();
                string opcion = row["DESCR__OPCION"].ToString();
                string url = row["URL_PAGINA"].ToString();
                menu += "<li class='nav-header'> <div class='link'><i class='fa fa-lg fa-globe'></i>" + opcion + "<i class='fa fa-chevron-down'></i></div> <ul class='submenu'>";
                DataTable Data1 = new DataTable();
                // ID_OPCION goes through Convert.ToInt16, so a value above 32767 or a non-numeric
                // value throws. If the submenu query reports false, the option still gets an empty
                // submenu list.
                if (ObtenerSubmenuPrincipalBL(ref Data1, pcodusuario, Convert.ToInt16(idopcion)))
                {
                    foreach (DataRow row1 in Data1.Rows)
                    {
                        string opcionSub = row1["DESCR__OPCION"].ToString();
                        string urlSub = row1["URL_PAGINA"].ToString();
                        menu += "<li ><a href = '" + urlSub + "' > " + opcionSub + "</a ></li >";
                    }
                }
                menu += "</ul></li>";
            }

            return menu;
        }
        public string menu = "";
    }
}
