/*
 * Wraps the IntPtr handle given at construction in a private read-only field.
 */
using System;

namespace MelroBex.UserData
{
    public class SolveriaUserData
    {
        private readonly IntPtr m_hdl;

        public SolveriaUserData(IntPtr aUserData)
        {
            m_hdl = aUserData;
        }
    }
}
