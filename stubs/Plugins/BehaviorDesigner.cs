// Stand-in for the Behavior Designer plug-in (BehaviorDesigner.Runtime, .Runtime.Tasks): shared variables, tasks and a tiny tree runner.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        // Name of the tree variable this field refers to (empty: a local value).
        public string Name = string.Empty;
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get { return mValue; } set { mValue = value; } }
        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { Value = value }; }
    }

    // A tree kept as an asset; here its tasks are a list the host or the game may fill.
    public class ExternalBehavior : ScriptableObject
    {
        public List<Task> Tasks = new List<Task>();
    }

    // Runs its task list in order, one step per Update while enabled: OnStart once, OnUpdate until the task ends.
    public abstract class Behavior : MonoBehaviour
    {
        public bool startWhenEnabled = true;
        public bool restartWhenComplete;
        public List<Task> Tasks = new List<Task>();

        private ExternalBehavior externalBehavior;
        private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();
        private bool running;
        private int index;

        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set { externalBehavior = value; index = 0; if (running) EnableBehavior(); }
        }

        public bool IsRunning { get { return running; } }

        /// <summary>
        /// The plug-in keeps a tree's tasks in a BehaviorSource built in its editor, under a single
        /// root task; this stub instead runs a flat list, taken from the ExternalBehavior when one
        /// is set and from Tasks otherwise.
        /// </summary>
        private List<Task> RootTasks { get { return externalBehavior != null ? externalBehavior.Tasks : Tasks; } }

        public SharedVariable GetVariable(string name)
        {
            SharedVariable v;
            return variables.TryGetValue(name, out v) ? v : null;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            item.Name = name;
            variables[name] = item;
        }

        public void SetVariableValue(string name, object value)
        {
            SharedVariable v = GetVariable(name);
            if (v != null) v.SetValue(value);
            else Debug.LogWarning("Behavior: no variable named " + name);
        }

        public void EnableBehavior()
        {
            running = true;
            index = 0;
        }

        public void DisableBehavior()
        {
            running = false;
        }

        protected virtual void OnEnable()
        {
            if (startWhenEnabled && !running) EnableBehavior();
        }

        protected virtual void OnDisable()
        {
            running = false;
        }

        protected virtual void Update()
        {
            Tick();
        }

        // One step of the tree: the current root task runs; Success moves on, Failure or the end finishes the pass.
        public void Tick()
        {
            List<Task> tasks = RootTasks;
            if (!running || tasks.Count == 0) return;
            if (index >= tasks.Count) index = 0;
            TaskStatus status = Run(tasks[index]);
            if (status == TaskStatus.Running) return;
            index++;
            if (status == TaskStatus.Failure || index >= tasks.Count)
            {
                index = 0;
                running = restartWhenComplete;
            }
        }

        internal TaskStatus Run(Task task)
        {
            if (!task.started)
            {
                Bind(task);
                task.started = true;
                task.OnStart();
            }
            ParentTask parent = task as ParentTask;
            TaskStatus status = parent != null ? parent.RunChildren(this) : task.OnUpdate();
            if (status != TaskStatus.Running)
            {
                task.OnEnd();
                task.started = false;
            }
            return status;
        }

        // When a task starts, its named SharedVariable fields are pointed at this tree's variables, as the editor would.
        private void Bind(Task task)
        {
            task.Owner = this;
            foreach (FieldInfo f in task.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                SharedVariable local = f.GetValue(task) as SharedVariable;
                SharedVariable shared = local != null && !string.IsNullOrEmpty(local.Name) ? GetVariable(local.Name) : null;
                if (shared != null && f.FieldType.IsInstanceOfType(shared)) f.SetValue(task, shared);
            }
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        internal bool started;
        public Behavior Owner;

        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual float GetPriority() { return 0f; }
    }

    public abstract class Action : Task
    {
    }

    // A task with children: they run in order while CanExecute() allows; its status is OverrideStatus(last child status).
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        private int childIndex;
        private TaskStatus lastStatus = TaskStatus.Inactive;

        public virtual bool CanExecute() { return true; }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual TaskStatus OverrideStatus(TaskStatus status) { return status; }

        internal TaskStatus RunChildren(Behavior behavior)
        {
            while (childIndex < Children.Count && CanExecute())
            {
                TaskStatus s = behavior.Run(Children[childIndex]);
                if (s == TaskStatus.Running) return TaskStatus.Running;
                OnChildExecuted(s);
                lastStatus = s;
                childIndex++;
            }
            childIndex = 0;
            TaskStatus result = OverrideStatus(lastStatus);
            lastStatus = TaskStatus.Inactive;
            return result == TaskStatus.Inactive || result == TaskStatus.Running ? TaskStatus.Success : result;
        }
    }

    public abstract class Decorator : ParentTask
    {
    }

    public abstract class Composite : ParentTask
    {
        protected TaskStatus lastChild = TaskStatus.Inactive;
        public override void OnChildExecuted(TaskStatus childStatus) { lastChild = childStatus; }
        public override void OnEnd() { lastChild = TaskStatus.Inactive; }
    }

    // Runs its children in order until one fails.
    public class Sequence : Composite
    {
        public override bool CanExecute() { return lastChild != TaskStatus.Failure; }
    }

    // Runs its children in order until one succeeds.
    public class Selector : Composite
    {
        public override bool CanExecute() { return lastChild != TaskStatus.Success; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string Tooltip;
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string Category;
        public TaskCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public readonly string Description;
        public TaskDescriptionAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SharedRequiredAttribute : Attribute
    {
    }
}
