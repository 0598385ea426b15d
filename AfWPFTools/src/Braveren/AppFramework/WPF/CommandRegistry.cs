using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's view commands: their definitions with default gestures, the commands that
    /// elements offer (ViewCommands attached to them), the models that views show (whose commands
    /// the views' command names find) and the contexts in which gestures apply.
    /// Update puts the gestures of the user settings on the commands in use.
    /// </summary>
    public static class CommandRegistry
    {
        public const string DefaultContext = "Default";

        public static readonly DependencyProperty ContextProperty = DependencyProperty.RegisterAttached(
            "Context", typeof(string), typeof(CommandRegistry), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewCommandsProperty = DependencyProperty.RegisterAttached(
            "ViewCommands", typeof(ViewCommandList), typeof(CommandRegistry), new PropertyMetadata(null));

        private static readonly Dictionary<string, ViewCommand> s_Definitions = new Dictionary<string, ViewCommand>();
        private static readonly List<string> s_Contexts = new List<string>();
        private static readonly List<ViewCommandList> s_ActiveLists = new List<ViewCommandList>();
        private static readonly List<KeyValuePair<string, IModel>> s_ViewModels = new List<KeyValuePair<string, IModel>>();

        /// <summary>
        /// The gestures the user chose; null while the defaults apply.
        /// </summary>
        public static ViewCommandList UserSettings { get; set; }

        public static string GetContext(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = Parent(current))
            {
                string context = (string)current.GetValue(ContextProperty);
                if (context != null)
                {
                    return context;
                }
            }
            return DefaultContext;
        }

        public static void SetContext(DependencyObject element, string context)
        {
            element.SetValue(ContextProperty, context);
        }

        public static ViewCommandList GetViewCommands(DependencyObject element)
        {
            return (ViewCommandList)element.GetValue(ViewCommandsProperty);
        }

        public static void SetViewCommands(DependencyObject element, ViewCommandList commands)
        {
            element.SetValue(ViewCommandsProperty, commands);
            lock (s_ActiveLists)
            {
                s_ActiveLists.Remove(commands);
                s_ActiveLists.Add(commands);
            }
        }

        public static void RegisterContext(string context)
        {
            lock (s_Contexts)
            {
                if (context != null && !s_Contexts.Contains(context))
                {
                    s_Contexts.Add(context);
                }
            }
        }

        /// <summary>
        /// Makes the commands of the list known with their default gestures.
        /// </summary>
        public static void RegisterCommandList(ViewCommandList commands)
        {
            if (commands == null)
            {
                return;
            }
            lock (s_Definitions)
            {
                foreach (ViewCommand command in commands)
                {
                    s_Definitions[command.Name] = command;
                }
            }
        }

        /// <summary>
        /// Registers the commands and gives each one the command of the static property or field
        /// of the type that has the last part of its name, else that part with "Command" after it
        /// ("ImportEditor.Import": ImportCommand).
        /// </summary>
        public static void AddCommands(ViewCommandList commands, Type owner)
        {
            if (commands == null)
            {
                return;
            }
            foreach (ViewCommand command in commands)
            {
                string member = command.Name.Substring(command.Name.LastIndexOf('.') + 1);
                System.Windows.Input.ICommand found = CommandMember(owner, null, member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (found != null)
                {
                    command.Command = found;
                }
            }
            RegisterCommandList(commands);
            lock (s_ActiveLists)
            {
                s_ActiveLists.Remove(commands);
                s_ActiveLists.Add(commands);
            }
        }

        /// <summary>
        /// The command given to the name by the list set last, else the command of a model in use
        /// that the name's view shows (AddViewModel), one of the active editor first; null when
        /// none has one.
        /// </summary>
        public static System.Windows.Input.ICommand GetActiveModelCommand(string name)
        {
            lock (s_ActiveLists)
            {
                for (int i = s_ActiveLists.Count - 1; i >= 0; i--)
                {
                    ViewCommand command = s_ActiveLists[i].Find(name);
                    if (command != null && command.Command != null)
                    {
                        return command.Command;
                    }
                }
            }
            return GetViewModelCommand(name);
        }

        /// <summary>
        /// Keeps the model as shown by a view of the name, until the view leaves it or the model
        /// shuts down: a registered command "&lt;viewName&gt;.&lt;member&gt;" is then the model's
        /// command of the member, else of the member with "Command" after it.
        /// </summary>
        public static void AddViewModel(string viewName, IModel model)
        {
            lock (s_ViewModels)
            {
                s_ViewModels.Add(new KeyValuePair<string, IModel>(viewName, model));
            }
            model.ShuttingDown -= OnViewModelShuttingDown;
            model.ShuttingDown += OnViewModelShuttingDown;
        }

        public static void RemoveViewModel(string viewName, IModel model)
        {
            lock (s_ViewModels)
            {
                s_ViewModels.Remove(new KeyValuePair<string, IModel>(viewName, model));
            }
        }

        private static void OnViewModelShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            ((IModel)sender).ShuttingDown -= OnViewModelShuttingDown;
            lock (s_ViewModels)
            {
                s_ViewModels.RemoveAll(entry => entry.Value == sender);
            }
        }

        /// <summary>
        /// Among the models shown by views of the name's first part, the latest whose root model
        /// (the editor it belongs to) is active, else the latest, that has the command.
        /// </summary>
        private static System.Windows.Input.ICommand GetViewModelCommand(string name)
        {
            int dot = name.LastIndexOf('.');
            lock (s_Definitions)
            {
                if (dot < 0 || !s_Definitions.ContainsKey(name))
                {
                    return null;
                }
            }
            string viewName = name.Substring(0, dot);
            string member = name.Substring(dot + 1);
            System.Windows.Input.ICommand latest = null;
            lock (s_ViewModels)
            {
                for (int i = s_ViewModels.Count - 1; i >= 0; i--)
                {
                    IModel model = s_ViewModels[i].Value;
                    System.Windows.Input.ICommand command = s_ViewModels[i].Key != viewName ? null
                        : CommandMember(model.GetType(), model, member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (command != null && IsRootActive(model))
                    {
                        return command;
                    }
                    latest = latest ?? command;
                }
            }
            return latest;
        }

        /// <summary>
        /// Whether the model's root model has an IsActive that is true, as the editor shown has.
        /// </summary>
        private static bool IsRootActive(IModel model)
        {
            while (model.ParentModel != null)
            {
                model = model.ParentModel;
            }
            PropertyInfo active = model.GetType().GetProperty("IsActive", typeof(bool));
            return active != null && (bool)active.GetValue(model, null);
        }

        /// <summary>
        /// The command of the type's property or field of the name, else of the name with "Command"
        /// after it (of the target, null for a static one); null when it has none.
        /// </summary>
        private static System.Windows.Input.ICommand CommandMember(Type type, object target, string member, BindingFlags flags)
        {
            if (type.GetProperty(member, flags) == null && type.GetField(member, flags) == null)
            {
                member += "Command";
            }
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null)
            {
                return property.GetValue(target, null) as System.Windows.Input.ICommand;
            }
            FieldInfo field = type.GetField(member, flags);
            return field != null ? field.GetValue(target) as System.Windows.Input.ICommand : null;
        }

        /// <summary>
        /// The gestures of the command: its own, else the registered defaults.
        /// </summary>
        private static IList<ContextGesture> Gestures(ViewCommand command)
        {
            if (command.ContextGestures.Count > 0)
            {
                return command.ContextGestures;
            }
            ViewCommand definition;
            lock (s_Definitions)
            {
                if (s_Definitions.TryGetValue(command.Name, out definition))
                {
                    return definition.ContextGestures;
                }
            }
            return command.ContextGestures;
        }

        public static ContextGesture GetContextGesture(string commandName, string context)
        {
            ViewCommand definition;
            lock (s_Definitions)
            {
                if (!s_Definitions.TryGetValue(commandName, out definition))
                {
                    return null;
                }
            }
            foreach (ContextGesture gesture in Gestures(definition))
            {
                if (gesture.Context == context)
                {
                    return gesture;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the command's gestures are its registered defaults.
        /// </summary>
        public static bool IsCommandHasDefaultGestures(ViewCommand command)
        {
            ViewCommand definition;
            lock (s_Definitions)
            {
                if (!s_Definitions.TryGetValue(command.Name, out definition))
                {
                    return command.ContextGestures.Count == 0;
                }
            }
            if (definition.ContextGestures.Count != command.ContextGestures.Count)
            {
                return false;
            }
            for (int i = 0; i < definition.ContextGestures.Count; i++)
            {
                ContextGesture a = definition.ContextGestures[i];
                ContextGesture b = command.ContextGestures[i];
                if (a.Context != b.Context || a.Key != b.Key || a.Modifiers != b.Modifiers)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gives the command its registered default gestures again; false when it had them.
        /// </summary>
        public static bool ResetCommandGestures(ViewCommand command)
        {
            if (IsCommandHasDefaultGestures(command))
            {
                return false;
            }
            ViewCommand definition;
            lock (s_Definitions)
            {
                s_Definitions.TryGetValue(command.Name, out definition);
            }
            command.ContextGestures.Clear();
            if (definition != null)
            {
                foreach (ContextGesture gesture in definition.ContextGestures)
                {
                    ContextGesture copy = new ContextGesture(gesture.Context, gesture.Key, gesture.Modifiers);
                    copy.ProcessRepeat = gesture.ProcessRepeat;
                    command.ContextGestures.Add(copy);
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the gestures of UserSettings on the same-named commands of the lists in use.
        /// </summary>
        public static void Update()
        {
            ViewCommandList settings = UserSettings;
            if (settings == null)
            {
                return;
            }
            lock (s_ActiveLists)
            {
                foreach (ViewCommandList list in s_ActiveLists)
                {
                    foreach (ViewCommand command in list)
                    {
                        ViewCommand user = settings.Find(command.Name);
                        if (user != null && user != command)
                        {
                            command.ContextGestures.Clear();
                            foreach (ContextGesture gesture in user.ContextGestures)
                            {
                                command.ContextGestures.Add(gesture);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the command that the gesture fires in the element's context, looking from the
        /// element up for view commands; false when none does.
        /// </summary>
        public static bool FireModelCommandFromKeys(DependencyObject element, Key key, ModifierKeys modifiers, object parameter)
        {
            string context = GetContext(element);
            for (DependencyObject current = element; current != null; current = Parent(current))
            {
                ViewCommandList commands = GetViewCommands(current);
                if (commands == null)
                {
                    continue;
                }
                foreach (ViewCommand command in commands)
                {
                    if (command.Command == null)
                    {
                        continue;
                    }
                    foreach (ContextGesture gesture in Gestures(command))
                    {
                        if ((gesture.Context == context || gesture.Context == DefaultContext) && gesture.Matches(key, modifiers)
                            && command.Command.CanExecute(parameter))
                        {
                            command.Command.Execute(parameter);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
