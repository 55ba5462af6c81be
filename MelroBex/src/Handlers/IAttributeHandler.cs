/*
 * Contract for attributes keyed by AttributeType: report which types are supported, export one or
 * all of them as JSON with AttributeProperty choosing the parts, apply JSON to one, and get or set
 * its SolveriaUserData.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using MelroBex.UserData;

namespace MelroBex.Handlers
{
    public interface IAttributeHandler
    {
        IEnumerable<AttributeType> GetSupportedAttributes();
        void HandleAttribute(AttributeType aType, string aAttributeId, AttributeProperty aProperties, out JObject aJson);
        void HandleAttributes(AttributeType aType, AttributeProperty aProperties, out JObject aJson);
        void HandleSetAttribute(AttributeType aType, string aAttributeId, JObject aJson);
        void GetAttributeUserData(AttributeType aType, string aAttributeId, ref SolveriaUserData aUserData);
        void SetAttributeUserData(AttributeType aType, string aAttributeId, SolveriaUserData aUserData);
    }
}
