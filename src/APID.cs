/*
 * Holds ten string properties with no logic of their own. The flag-like ones, such as
 * IsVisibilityCopy and IsUsingUserStrage, are strings rather than bools, so whatever reads them
 * has to interpret a text value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace keymanagerV2win_ver2.Modules
{
    public class APID
    {
        public string UserAPID {
            get; set;
        }

        public string ComputerAPID {
            get; set;
        }

        public string IsVisibilityCopy {
            get; set;
        }

        public string IsVisibilityMail {
            get; set;
        }

        public string IsUsingUserStrage {
            get; set;
        }

        public string IsUsingComputerStrage {
            get; set;
        }

        /// <summary>
        /// These four names start lower-case, and Newtonsoft.Json's default settings keep C# names
        /// as they are, so JSON written from this type uses exactly these spellings.
        /// </summary>
        public string legacyUserAPID {
            get; set;
        }

        public string legacyComputerAPID {
            get; set;
        }

        public string titleLegacyUserAPID {
            get; set;
        }

        public string titleLegacyComputerAPID {
            get; set;
        }
    }
}
