/*
 * Names the kinds of tool that extracted catalogue files are routed to.
 */
using System.Management;

namespace acad_bimtools.Common
{
    public enum AppToolType
    {
        Cadastre, Vfk, Detail, Sandwich, Update
    }
}
