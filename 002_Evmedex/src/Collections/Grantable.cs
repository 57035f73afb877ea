/*
 * Holds a name/value header collection and a list of class objects, both created empty by the
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Evmedex.Collections
{
	public class Grantable<T>
			where T: class
	{
		public Grantable()
		{
			Headers = new NameValueCollection();
			Objects = new List<T>();
		}
		public NameValueCollection Headers { get; private set; }
		public List<T> Objects { get; private set; }
	}

}
