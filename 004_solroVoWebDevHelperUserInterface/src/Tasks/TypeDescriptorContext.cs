using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace solroVo.WebDevHelper.UserInterface.Tasks {
	/// <summary>
	/// The context handed to a property's type converter and editor: the task list as the
	/// instance, the property, and the panel's services.
	/// </summary>
	internal sealed class TypeDescriptorContext : ITypeDescriptorContext {
		private IServiceProvider _serviceProvider;
		private PropertyDescriptor _propertyDescriptor;
		private object _instance;

		public TypeDescriptorContext(IServiceProvider serviceProvider, PropertyDescriptor propertyDescriptor, object instance) {
			_serviceProvider = serviceProvider;
			_propertyDescriptor = propertyDescriptor;
			_instance = instance;
		}

		public IContainer Container {
			get { return (IContainer)GetService(typeof(IContainer)); }
		}

		public object Instance {
			get { return _instance; }
		}

		public PropertyDescriptor PropertyDescriptor {
			get { return _propertyDescriptor; }
		}

		private IComponentChangeService ChangeService {
			get { return (IComponentChangeService)GetService(typeof(IComponentChangeService)); }
		}

		public object GetService(Type serviceType) {
			if (_serviceProvider == null) {
				return null;
			}
			return _serviceProvider.GetService(serviceType);
		}

		/// <summary>
		/// Reports the change to the change service, when the services offer one.
		/// </summary>
		public void OnComponentChanged() {
			if (ChangeService != null) {
				ChangeService.OnComponentChanged(_instance, _propertyDescriptor, null, null);
			}
		}

		public bool OnComponentChanging() {
			if (ChangeService != null) {
				ChangeService.OnComponentChanging(_instance, _propertyDescriptor);
			}
			return true;
		}
	}
}
