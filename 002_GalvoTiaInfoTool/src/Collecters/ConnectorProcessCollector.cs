/*
 * A process section for one fixed process name; the count, the title and the per-process dump all
 * come from BaseProcessInfoCollector.
 */
namespace GalvoTia.InfoTool.Collecters
{
    internal class ConnectorProcessCollector : BaseProcessInfoCollector
    {
        /// <summary>
        /// Given without ".exe", as the name lookup in the base class requires.
        /// </summary>
        private const string GALVOTIA_PROCESS_NAME = "GalvoTiaConnectorForOutlook";

        #region Constructor
        public ConnectorProcessCollector()
        {
         
        }
        #endregion
        #region Properties
        #region ProcessName

        /// <summary>
        /// ProcessName.
        /// </summary>
        protected override string ProcessName
        {
            get
            {
                return GALVOTIA_PROCESS_NAME;
            }
        }

        #endregion        
        #endregion
    }

}
