/*
 * Implements ITypeDescriptorContext over one designer host, one property descriptor and one
 * instance, so a type editor can reach the host's container and services and announce its edit.
 * Container and GetService go straight to the host. The two change notifications go through the
 * host's IComponentChangeService, but only when the constructor's flag is set and the service
 * exists.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;

#endregion

namespace solroVo.ScriptSharp.Web.Design.UI {

    /// <summary>
    /// The context a type editor edits one property of a component in: the designer host gives
    /// the container and services, and changes are announced through its component change
    /// service when asked to.
    /// </summary>
    internal sealed class TypeDescriptorContext : ITypeDescriptorContext {
        private IDesignerHost _designerHost;
        private PropertyDescriptor _propertyDescriptor;
        private object _instance;
        /// <summary>
        /// When false, both notifications do nothing, though the change service is still looked up
        /// first.
        /// </summary>
        private bool _raiseComponentChange;

        public TypeDescriptorContext(IDesignerHost designerHost, PropertyDescriptor propertyDescriptor, object instance, bool raiseComponentChange) {
            _designerHost = designerHost;
            _propertyDescriptor = propertyDescriptor;
            _instance = instance;
            _raiseComponentChange = raiseComponentChange;
        }

        public IContainer Container {
            get {
                return _designerHost.Container;
            }
        }

        public object Instance {
            get {
                return _instance;
            }
        }

        public PropertyDescriptor PropertyDescriptor {
            get {
                return _propertyDescriptor;
            }
        }

        public object GetService(Type serviceType) {
            return _designerHost.GetService(serviceType);
        }

        public void OnComponentChanged() {
            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (_raiseComponentChange && (changeService != null)) {
                // Old and new values are passed as null, so listeners learn only which instance
                // and property changed.
                changeService.OnComponentChanged(_instance, _propertyDescriptor, null, null);
            }
        }

        /// <summary>
        /// Returns true in every case, so the edit is never refused here, whether or not the change
        /// was announced.
        /// </summary>
        public bool OnComponentChanging() {
            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (_raiseComponentChange && (changeService != null)) {
                changeService.OnComponentChanging(_instance, _propertyDescriptor);
            }
            return true;
        }
    }
}
