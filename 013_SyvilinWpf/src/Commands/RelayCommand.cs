using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Syvilin.Wpf.Commands
{
    using Syvilin.Wpf.Properties;

    /// <summary>
    /// 一个命令类，该命令类可以在相关的调用之间进行中继。C#的处理命令之间进行对话。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RelayCommand<T> : Command

    {
        /// <summary>
        /// 以值代表指向调用者可执行的方法的函数
        /// </summary>
        [NotNull]
        private readonly Action<T> execute;

        /// <summary>
        /// 指向方法的函数，如果命令可以执行，该方法将返回true或false
        /// </summary>
        private readonly Func<T, bool> canExecute;

        /// <summary>
        /// 命令交互转移构造
        /// </summary>
        /// <param name="execute">交互事件</param>
        public RelayCommand([NotNull] Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// 命令交互转移构造
        /// </summary>
        /// <param name="execute">交互事件</param>
        public RelayCommand([NotNull] Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// 命令交互转移构造
        /// </summary>
        /// <param name="execute">交互事件</param>
        /// <param name="canExecute">交互前置检查</param>
        public RelayCommand([NotNull] Action execute, Func<bool> canExecute)
            : this(
                execute != null ? new Action<T>(p => execute()) : null,
                canExecute != null ? new Func<T, bool>(p => canExecute()) : null)
        {
        }

        /// <summary>
        /// 命令交互转移构造
        /// </summary>
        /// <param name="execute">交互事件</param>
        /// <param name="canExecute">交互前置检查</param>
        /// <exception cref="System.ArgumentNullException">error</exception>
        public RelayCommand([NotNull] Action<T> execute, Func<T, bool> canExecute)
        {
            // The parameterless-Action constructors wrap a null execute as null. Because of that,
            // every constructor ends up throwing here.
            this.execute = execute ?? throw new ArgumentNullException("execute");
            // A null canExecute means the command is always executable (see CanExecute).
            this.canExecute = canExecute;
        }

        /// <summary>
        /// 刷新命令可执行状态
        /// </summary>
        public override void RefreshCanExecuteChanged()
        {
            OnCanExecuteChanged(EventArgs.Empty);
        }

        /// <summary>
        /// 当执行参数发生改变时引发事件
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCanExecuteChanged([NotNull] EventArgs e)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot null it.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                // Without an Application, for example in tests, this falls back to the calling
                // thread's dispatcher. WPF creates that dispatcher if the thread has none.
                var dispatcher = Application.Current != null
                                     ? Application.Current.Dispatcher
                                     : Dispatcher.CurrentDispatcher;

                // Invoke is synchronous: the caller waits until the handlers have run at
                // Background priority.
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                  new Action(() => handler(this, e)));
            }
        }

        /// <summary>
        /// 命令交互转移的事件
        /// </summary>
        public override event EventHandler CanExecuteChanged;

        #region ICommand

        /// <summary>
        /// 命令执行的前置检查条件
        /// </summary>
        /// <param name="parameter">未识别的代理对象</param>
        /// <returns>A <see cref="T:System.Boolean"/> value.</returns>
        /// <exception cref="T:System.ArgumentException"> 未发现可执行参数类型</exception>
        public override bool CanExecute(object parameter)
        {
            // Null, a T, or any IEnumerable pass this check. Any other type throws.
            if (parameter != null && !(parameter is T) && !(parameter is System.Collections.IEnumerable))
            {
                throw new ArgumentException(string.Format(Resources.InvalidCommandParameter, typeof(T)));
            }
            // A null parameter becomes default(T), for example 0 when T is int.
            return canExecute == null || canExecute(parameter == null ? default : (T)parameter);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">执行的代理转移值，必须是<typeparamref name="T"/></param>
        /// <exception cref="System.InvalidOperationException">
        /// Can not execute command
        /// </exception>
        public override void Execute(object parameter)
        {
            // The check runs again here, so a direct Execute call on a disallowed command throws
            // instead of running the action.
            if (!CanExecute(parameter))
            {
                throw new InvalidOperationException(string.Format(Resources.CannotExecuteCommand, parameter));
            }
            execute(parameter == null ? default : (T)parameter);
        }

        #endregion
    }
}
