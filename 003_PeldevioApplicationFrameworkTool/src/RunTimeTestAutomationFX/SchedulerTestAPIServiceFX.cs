using System;
using System.Collections.Generic;

using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using Peldevio.ApplicationFramework.Tools.OpcClient;
using Peldevio.ApplicationFramework.Tools.Scheduler;

namespace Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX
{
    /// <summary>
    /// This class implements the Scheduler Test API Service
    /// </summary>
    public class SchedulerTestAPIServiceFX : ISchedulerTestAPIServiceFX
    {
        /// <summary>
        /// Gets the data value
        /// </summary>
        /// <param name="controllerName">Name of the controller</param>
        /// <param name="dataTagName">Name of the data item</param>
        protected virtual int GetDataValue(string controllerName, string dataTagName)
        {
            return GetDataItemValue(controllerName, dataTagName);
        }

        /// <summary>
        /// Checks whether the dataTag value is set
        /// </summary>
        /// <param name="controllerName">Name of the controller</param>
        /// <param name="dataTagName">Name of the data item</param>
        protected virtual bool IsDataTagValueSet(string controllerName, string dataTagName)
        {
            try
            {

                var value = GetDataItemValue(controllerName, dataTagName);

                // Only 0 and 1 are accepted as flag values; any other number throws, and the outer
                // catch replaces that message with the "couldn't be found" one.
                if (value == 1)
                    return true;
                else if (value == 0)
                    return false;
                else
                    throw new Exception("Invalid Data Item Value for" + controllerName + " " + dataTagName);


            }
            catch (Exception)
            {
                throw new Exception("Data Item Value couldn't be foundfor" + controllerName + " " + dataTagName);
            }
        }

        /// <summary>
        /// Gets the scheduled jobs that are activated or deactivated, depending on the job status
        /// </summary>
        protected virtual IList<string> AllScheduledJobs(IList<string> listOfAllScheduledJobs, string jobStatus)
        {

            //This contains all the scheduled Jobs which are filtered based on activated or deactivated
            var filteredScheduledJobs = new List<string>();
            object obj;
            SchedulerJob schedulerJob;

            foreach (var item in listOfAllScheduledJobs)
            {
                // Job names are looked up under "Scheduler.", e.g. "Job1" becomes
                // "Scheduler.Job1"; names that resolve to nothing are skipped silently.
                obj = GlobalsBase.GetObject("Scheduler." + item, null);
                try
                {

                    if (obj != null)
                    {
                        schedulerJob = obj as SchedulerJob;
                        try
                        {

                            // The status text must be exactly "activated" or "deactivated"
                            // (case-sensitive); any other text matches no job and yields an empty
                            // list.
                            if ((schedulerJob.JobIsActivated && jobStatus.Equals("activated")) ||
                            ((!schedulerJob.JobIsActivated) && jobStatus.Equals("deactivated")))
                            {

                                filteredScheduledJobs.Add(item);
                            }
                        }
                        catch (Exception)
                        {
                            // If the object is not a SchedulerJob the cast yields null and the
                            // property read throws, reported here as a casting failure.
                            throw new Exception("Casting of scheduled job failed");
                        }

                    }
                }
                catch (Exception)
                {
                    // This outer catch rewrites any inner failure, so callers always see "No
                    // scheduled job found" whatever went wrong.
                    throw new Exception("No scheduled job found");
                }


            }
            return filteredScheduledJobs;
        }

        /// <summary>
        /// Get the data Value
        /// </summary>
        /// <param name="controllerName">Name of the controller</param>
        /// <param name="dataTagName">Name of the Data item</param>
        private int GetDataItemValue(string controllerName, string dataTagName)
        {
            var value = 0;
            // The data item path is the controller name and tag name joined by a dot, e.g.
            // "Controller1.Tag1".
            var obj = GlobalsBase.GetObject(controllerName + "." + dataTagName, null);

            try
            {
                var dataItem = obj as DataItem;
                try
                {
                    // An unboxing cast: it succeeds only when the stored value is an int; a
                    // missing item, a non-DataItem or another numeric type throws.
                    value = (int)dataItem.Value;

                }
                catch (Exception)
                {
                    throw new Exception("Casting to DataItem failed" + controllerName + " " + dataTagName);

                }
            }
            catch (Exception)
            {
                //dataItem not found
                throw new Exception("The dataItem wasn't found" + controllerName + " " + dataTagName);
            }



            return value;
        }

        #region Explicit Interface Definitions
        // for more information see
        // http://stackoverflow.com/questions/1311353/what-is-the-purpose-of-explicit-interface-definitions
        int ISchedulerTestAPIServiceFX.GetDataValue(string controllerName, string dataTagName) { return GetDataValue(controllerName, dataTagName); }
        bool ISchedulerTestAPIServiceFX.IsDataTagValueSet(string controllerName, string dataTagName) { return IsDataTagValueSet(controllerName, dataTagName); }
        IList<string> ISchedulerTestAPIServiceFX.AllScheduledJobs(IList<string> listOfAllScheduledJobs, string jobStatus) { return AllScheduledJobs(listOfAllScheduledJobs, jobStatus); }
        #endregion
    }
}
