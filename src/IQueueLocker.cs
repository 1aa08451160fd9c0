/*
 * Items with a settable sortingOrder that can be compared with each other for sorting.
 */
using System;


public interface IQueueLocker : IComparable<IQueueLocker>
{
	int sortingOrder { get; set; }
}
