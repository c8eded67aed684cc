// Stands in for the Android platform (Mono.Android): the job scheduler, keeping the jobs the app schedules and running them when their network constraint is met, and job services.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.OS;

namespace Android.App.Job
{
    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        private readonly List<JobInfo> _jobs = new List<JobInfo>();

        public IList<JobInfo> AllPendingJobs
        {
            get
            {
                lock (_jobs)
                    return _jobs.ToList();
            }
        }

        /// <summary>A job replaces the one of its id.</summary>
        public int Schedule(JobInfo job)
        {
            lock (_jobs)
            {
                _jobs.RemoveAll(j => j.Id == job.Id);
                _jobs.Add(job);
            }
            // Android runs a scheduled job later, once its constraints hold, and repeats a
            // periodic job on its interval; this stub starts a ready job at once and reruns a
            // periodic job only when the connection comes back.
            Start(new[] { job });
            return ResultSuccess;
        }

        public void Cancel(int jobId)
        {
            lock (_jobs)
                _jobs.RemoveAll(j => j.Id == jobId);
        }

        /// <summary>Runs on the main thread those of the jobs whose network constraint is met; a one-off job is done with as it starts.</summary>
        internal void Start(IEnumerable<JobInfo> jobs)
        {
            List<JobInfo> ready;
            lock (_jobs)
            {
                ready = jobs.Where(j => j.NetworkType == NetworkType.None || ConnectivityManager.Online).ToList();
                _jobs.RemoveAll(j => ready.Contains(j) && !j.IsPeriodic);
            }
            foreach (var job in ready)
                ActivityThread.Post(() => ((JobService)Activator.CreateInstance(job.Service.Type)).OnStartJob(new JobParameters(job)));
        }
    }

    public class JobInfo : Java.Lang.Object
    {
        public int Id { get; private set; }

        public ComponentName Service { get; private set; }

        public PersistableBundle Extras { get; private set; }

        public NetworkType NetworkType { get; private set; }

        public bool IsPeriodic => IntervalMillis > 0;

        public long IntervalMillis { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly JobInfo _job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                _job.Id = jobId;
                _job.Service = jobService;
            }

            public Builder SetRequiredNetworkType(NetworkType networkType) { _job.NetworkType = networkType; return this; }

            public Builder SetPeriodic(long intervalMillis) { _job.IntervalMillis = intervalMillis; return this; }

            public Builder SetExtras(PersistableBundle extras) { _job.Extras = extras; return this; }

            /// <summary>
            /// Android's build() makes a new JobInfo, but this returns the builder's own object, so
            /// setters called after Build change the built job.
            /// </summary>
            public JobInfo Build() => _job;
        }
    }

    public enum NetworkType
    {
        None = 0,
        Any = 1
    }

    public class JobParameters : Java.Lang.Object
    {
        public JobParameters(JobInfo job) => Extras = job.Extras;

        public PersistableBundle Extras { get; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);
    }
}
