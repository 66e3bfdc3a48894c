using System;
using System.Windows.Input;

namespace Syvilin.Wpf.Commands
{
    /// <summary>
    /// MVVM模式下事件注册基类，用于在View中完成ICommand交互操作
    /// </summary>
    public abstract class Command : ICommand
    {
        /// <summary>
        /// 完成Command注册初始化
        /// </summary>
        protected Command()
        { }

        /// <summary>
        /// 刷新命令可执行状态
        /// </summary>
        public abstract void RefreshCanExecuteChanged();

        #region ICommand 成员
        /// <summary>
        /// 命令执行的前置检查条件
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// 命令执行值改变事件
        /// </summary>
        public abstract event EventHandler CanExecuteChanged;
        #endregion
    }
}
