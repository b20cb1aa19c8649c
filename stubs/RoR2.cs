// Stand-in for the game's skill assets: a SkillDef and its activation state, which keeps
// the state's type name and resolves it to a loaded type (null when none has that name).
using System;
using System.Linq;

namespace RoR2.Skills;

public class SerializableEntityStateType(string typeName)
{
    private readonly string _typeName = typeName;

    public Type stateType => string.IsNullOrEmpty(_typeName) ? null
        : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_typeName)).FirstOrDefault(t => t != null);
}

public class SkillDef : UnityEngine.ScriptableObject
{
    public string skillName;
    public SerializableEntityStateType activationState;
    public bool canceledFromSprinting;
    public bool cancelSprintingOnActivation;
}
