using System;
using System.Threading.Tasks;
using FenroDorCommons.Interfaces;
using GalaSoft.MvvmLight;
using SeldaTra;

namespace DrareTo.ViewModel {
    /// <summary>
    /// What every signup step shares: its controller, the error and busy state shown by the view,
    /// and CloseTrigger, which the view closes on.
    /// </summary>
    public abstract class SignupViewModelBase : ViewModelBase, IUserWindow {
        protected readonly SignupController Controller;
        private string _errorText;
        private bool _isError;
        private bool _isViewBusy;
        private bool _closeTrigger;

        protected SignupViewModelBase(SignupController controller) {
            Controller = controller;
        }

        public string ErrorText { get => _errorText; set => Set(ref _errorText, value); }

        public bool IsError { get => _isError; set => Set(ref _isError, value); }

        public bool IsViewBusy { get => _isViewBusy; set => Set(ref _isViewBusy, value); }

        public bool CloseTrigger { get => _closeTrigger; set => Set(ref _closeTrigger, value); }

        /// <summary>
        /// Runs a server call of the controller off the UI thread while the view shows it is busy;
        /// a second call while one runs is ignored.
        /// </summary>
        protected void RunBusy(Action action) {
            if (IsViewBusy) {
                return;
            }
            IsViewBusy = true;
            Task.Run(() => {
                try {
                    action();
                }
                catch (Exception ex) {
                    ErrorText = ex.Message;
                    IsError = true;
                    Helper.WriteToLogFile(GetType().Name + " RunBusy Ex_" + ex.Message, LoggingLevel.Error);
                }
                finally {
                    IsViewBusy = false;
                }
            });
        }

        /// <summary>
        /// Called by the view when its window has closed.
        /// </summary>
        internal void Exit() {
            Controller.ModuleExit(this);
        }
    }
}
