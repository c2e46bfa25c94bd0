// Stand-in for the host framework (Ps2ParametersManager): the drive's parameters manager, with the signed drive parameters that the host gives it.
using ParametersManager.Modules;
using System.Collections.Generic;

namespace Ps2ParametersManager
{
    public class Ps2ParametersManagerPort : ParametersManagerModule
    {
        private readonly ICollection<string> signedParameters;

        public Ps2ParametersManagerPort(ICollection<string> signedParameters)
        {
            this.signedParameters = signedParameters;
        }

        public bool GetParameterSignedStatus(string code)
        {
            return this.signedParameters.Contains(code);
        }
    }
}
