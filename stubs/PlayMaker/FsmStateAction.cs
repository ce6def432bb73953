// Stand-in for PlayMaker's action API: the base action, its variables and attributes; whoever runs the FSM calls OnEnter.
using System;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public bool Finished { get; private set; }

        public virtual void OnEnter()
        {
        }

        public void Finish()
        {
            Finished = true;
        }
    }

    public class FsmObject
    {
        public UnityEngine.Object Value { get; set; }
    }

    public class FsmString
    {
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        /// <summary>
        /// The category is discarded here, while PlayMaker uses it to group the action in its
        /// editor.
        /// </summary>
        public ActionCategoryAttribute(string category)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }
}
