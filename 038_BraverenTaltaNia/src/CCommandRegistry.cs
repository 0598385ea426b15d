using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// Summary -----------------------------------------------------------------------------
    /// <summary>
    ///     Registry for command factory classes. Provides access commands based on 
    ///     registered classes.
    /// </summary>
    /// <reference name="ICommandRegistry" />
    /// ------------------------------------------------------------------------------------
    public class CCommandRegistry : ICommandRegistry
    {
        /// <summary>
        /// Checked in registration order; the first matching type wins in CreateCommand.
        /// </summary>
        List<Type> TypeList = new List<Type>();
        /// Summary -------------------------------------------------------------------------
        /// <summary>
        ///     Registers a command class that can later be used with <see cref="CreateCommand"/> 
        ///     calls. A command class must be of type ICommand.
        /// </summary>
        /// <param name="T">Type of the class that allows the creation of an associated command.
        ///     This type must derive from ICommand.
        /// </param>
        /// <returns>True if the registration was successful, otherwise false.</returns>
        /// ----------------------------------------------------------------------------------
        public bool RegisterCommandClass(Type T)
        {
            // Checks run in this order, so a type failing several reports only the first failure.
            if (false == typeof(ICommandControl).IsAssignableFrom(T))
                throw new ArgumentException(String.Format("{0} does not implement ICommandControl!", T.FullName));

            if (T.IsAbstract)
                throw new ArgumentException(String.Format("{0} is Abstract!", T.FullName));
            
            // Serializable is required of every command class; registration fails otherwise.
            if( false == T.IsSerializable )
                throw new ArgumentException(String.Format("{0} is not Serializable!", T.FullName));
            
            if (false == T.IsClass)
                throw new ArgumentException(String.Format("{0} is not a class!", T.FullName));
            
            DebugLog.Traceln(Users.Commands, Levels.Warning, "  ---> REGISTERING COMMAND CLASS: {0} <--- ", T.Name);
            // Duplicates are not rejected; registering twice adds the type twice and needs two
            // unregistrations.
            TypeList.Add(T);
            return true;
        }
        
        /// Summary ------------------------------------------------------------------------------
        /// <summary>
        ///     Unregisters the given type from future <see cref="CreateCommand"/> calls.
        /// </summary>
        /// <param name="T">The type to unregister. This type must have already been registered 
        ///     with <see cref="RegisterCommandClass"/>.
        /// </param>
        /// <returns>True if the unregistration was successful, otherwise false.</returns>
        /// ---------------------------------------------------------------------------------------
        public bool UnRegisterCommandClass(Type T)
        {
            // Removes only the first occurrence of the type.
            bool retVal = TypeList.Remove(T);
            if (retVal)
                DebugLog.Traceln(Users.Commands, Levels.Warning, "  ---> UNREGISTERING COMMAND CLASS: {0} <--- ", T.Name);
            else
                DebugLog.Traceln(Users.Commands, Levels.Warning, "  ---> UNREGISTERING COMMAND CLASS: {0} - FAILED! <--- ", T.Name);
            return retVal;
        }
        
        /// Summary ------------------------------------------------------------------------------
        /// <summary>
        ///     Creates a new command instance that implements the requested interface if one
        ///     has been registered. 
        /// </summary>
        /// <returns>The new command instance if one has been created, otherwise null.</returns>
        /// ---------------------------------------------------------------------------------------
        public T CreateCommand<T>() where T : class, ICommand
        {
            Type type = typeof(T);
            T retVal = null;
            foreach (Type commandClassType in TypeList)
            {
                if (type.IsAssignableFrom(commandClassType))
                {
                    try
                    {
                        // Needs a public parameterless constructor; if construction fails the loop
                        // tries the next matching class.
                        retVal = Activator.CreateInstance(commandClassType) as T;
                        break;
                    }
                    catch (Exception e)
                    {
                        DebugLog.Traceln(Users.General, Levels.Critical, "Exception while instantiating concrete class {0}. Abstract? {1}", commandClassType.FullName, e.Message);
                    }
                }
            }

            // Null when nothing matches or every matching class failed to construct.
            return retVal;
        }


        public string Description
        {
        	get 	{
        	           return "Command Registry";
        	        }
        }
    }
    
}
