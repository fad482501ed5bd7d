using System;
using System.ComponentModel;
using System.Windows;
using DrareTo.ViewModel;

namespace DrareTo.Views {
    /// <summary>
    /// Joins a signup window to its view model: the window closes when CloseTrigger is set, and
    /// the view model is told when the window has closed.
    /// </summary>
    internal static class SignupWindow {
        internal static void Attach(Window window) {
            bool closed = false;
            window.DataContextChanged += (s, e) => {
                if (e.NewValue is SignupViewModelBase viewModel) {
                    viewModel.PropertyChanged += (o, args) => {
                        if (args.PropertyName == nameof(SignupViewModelBase.CloseTrigger) && viewModel.CloseTrigger) {
                            window.Dispatcher.BeginInvoke(new Action(() => {
                                if (!closed) {
                                    window.Close();
                                }
                            }));
                        }
                    };
                }
            };
            window.Closed += (s, e) => {
                closed = true;
                (window.DataContext as SignupViewModelBase)?.Exit();
            };
        }
    }
}
