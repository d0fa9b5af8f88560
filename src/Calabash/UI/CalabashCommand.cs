using System;
using System.Windows.Input;

namespace Calabash.UI
{
    /// <summary>
    /// A command that always can run and hands its parameter to an action.
    /// </summary>
    public class CalabashCommand : ICommand
    {
        private readonly Action<object> execute;

        public CalabashCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }

    /// <summary>
    /// A command whose parameter is of type <typeparamref name="T"/>.
    /// </summary>
    public class CalabashCommand<T> : CalabashCommand
    {
        public CalabashCommand(Action<T> execute) : base(o => execute(o is T t ? t : default))
        {
        }
    }
}
