/*
 * Sets up the priority lists of a generic queue by picking one of two fixed configurations,
 * CommonInformationPriority or NetworkSettingsPriority, from the enum type bound to TPriority.
 * Each configuration walks every member of its enum and registers it through
 * InitializePriorityLists with a fixed capacity. Any other enum type, or any member without a
 * case, throws NotImplementedException.
 */
using InternalTypes;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace AppService.Managers
{
    /// <summary>
    /// Basic Implementation of the Queue class - only meant to add, remove or flush.
    /// </summary>
    internal sealed class BasicImplementationQueue<TPriority, TEntry> : ReactiveQueueBase<TPriority, TEntry>
        where TPriority : struct, Enum
    {
        public BasicImplementationQueue(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
        }

        #region Configuration
        protected override void InitializeValueTypes()
        {
            TPriority priority = default;

            // The type patterns test the runtime type of the boxed default value, so the branch
            // depends only on which enum TPriority is, never on the value. Any other enum selects
            // the throwing lambda, which fails when it is invoked below.
            Action action = priority switch
            {
                CommonInformationPriority => InitializeCommonInformation,
                NetworkSettingsPriority _ => InitializeSettings,
                _ => () => throw new NotImplementedException()
            };

            action();
        }

        private void InitializeSettings()
        {
            foreach (NetworkSettingsPriority item in Enum.GetValues(typeof(NetworkSettingsPriority)))
            {
                // Boxing and then unboxing converts the enum member to TPriority; this succeeds
                // because this method is reached only when TPriority is NetworkSettingsPriority.
                TPriority typedItem = (TPriority)(object)item;
                switch (item)
                {
                    case NetworkSettingsPriority.Initialization:
                        InitializePriorityLists(typedItem, capacity: 1);
                        break;

                    case NetworkSettingsPriority.ApplySettings:
                        InitializePriorityLists(typedItem, capacity: 4);
                        break;

                    case NetworkSettingsPriority.ChangeSettings:
                        InitializePriorityLists(typedItem, capacity: 4);
                        break;

                    default:
                        throw new NotImplementedException($"{item} is not correctly initialized.");
                }
            }
        }
        private void InitializeCommonInformation()
        {
            foreach (CommonInformationPriority item in Enum.GetValues(typeof(CommonInformationPriority)))
            {
                // The same box-and-unbox conversion holds here because the dispatch above runs
                // this method only for CommonInformationPriority.
                TPriority typedItem = (TPriority)(object)item;
                switch (item)
                {
                    case CommonInformationPriority.Initialization:
                        InitializePriorityLists(typedItem, capacity: 1);
                        break;

                    case CommonInformationPriority.NetworkChange:
                        InitializePriorityLists(typedItem, capacity: 1);
                        break;

                    // A member added to the enum without a case here makes initialization throw.
                    default:
                        throw new NotImplementedException($"{item} is not correctly initialized.");
                }
            }
        }
        #endregion
    }
}
