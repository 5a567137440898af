/*
 * Implements the SDK's API interfaces for CDNs, CDN configurations, file contexts, health checks,
 * storages and storage configurations as thin proxies over Refit's request builder. Each class
 * takes an HttpClient and an IRequestBuilder in its constructor and keeps both for its lifetime.
 * Each method packs its arguments into an object array in declaration order and asks the builder
 * for a request function, matched by method name and a static array of parameter types. It runs
 * that function against the held client, then casts the returned object to the task type the
 * interface declares and awaits it. The classes hold no state beyond those static arrays and the
 * two constructor-supplied objects, and compiler warnings are switched off around both namespaces.
 */
#pragma warning disable
namespace Files.Api.SdkRefitInternalGenerated
{
    using System;
    using System.Net.Http;

    /// <summary>
    /// Empty marker attribute. The container class and each proxy class below carry it, and nothing
    /// in this file reads it or depends on any member of it, so only its presence matters.
    /// </summary>
    class PreserveAttribute : System.Attribute
    {
    }
}
#pragma warning restore
#pragma warning disable
namespace Refit.Implementation
{
    using global::System;
    using global::System.Net.Http;
    using global::System.Net.Http.Headers;
    using global::System.Collections.Generic;
    using global::System.Text;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Threading.Tasks;
    using global::Refit;
    using global::Files.Api.SdkRefitInternalGenerated;

    /// <summary>
    /// Coverage tools skip this container, the debugger steps over its code as non-user code, and
    /// editors hide it from completion lists. The proxies stay out of the SDK's visible surface but
    /// can still be reached as types.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    static class Generated
    {
        /// <summary>
        /// Proxy for ICdnApi, covering CDN creation and lookup plus credential creation and lookup
        /// under a CDN. All of its members return ApiResponse, the concrete wrapper class, so every
        /// cast below names ApiResponse rather than the IApiResponse interface that the
        /// file-context proxy uses.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisICdnApi
            : global::Files.Api.Sdk.Apis.ICdnApi
        {
            /// <summary>
            /// Parameter types of CreateAsync in declaration order: the command type, then
            /// CancellationToken. The builder uses this array together with the method name to pick
            /// the matching interface method, so it must list exactly the types the interface
            /// declares, including the trailing token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// HttpClient that carries every request of this proxy, so its base address, default
            /// headers, handlers and timeout apply to all calls. The property is public, which lets
            /// code holding the concrete type reach the same client.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Builder that turns an interface method name plus parameter types into a function
            /// that issues the HTTP request. It is held for the proxy's lifetime and consulted on
            /// each method call, not once at construction.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores both dependencies as given, with no null checks. A null builder surfaces as
            /// an exception at the first method call rather than here.
            /// </summary>
            public FilesApiSdkApisICdnApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public method reached when code calls CreateAsync on the concrete class. Calls made
            /// through ICdnApi land on the explicit implementation further down, which repeats
            /// these steps with its own type array.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnResponseApi>> CreateAsync(global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // Argument order must match the type array because the returned function reads the
                // values by position. The cancellation token travels in the array like any other
                // argument, so it reaches the request function alongside the command.
                var ______arguments = new object[] { command, cancellationToken };
                // The lookup runs on each call, keyed by the literal method name and the type
                // array. The string must match the interface member exactly, so renaming the
                // interface method without changing this string leaves the lookup unable to find
                // it.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters);
                // The function returns object. The cast assumes the builder produced a task of
                // exactly the declared return type, and if the two drift apart an
                // InvalidCastException is thrown here before any await.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnResponseApi>>)______func(Client, ______arguments);
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context. A caller that blocks on this task from a UI thread or a
                // single-threaded context therefore does not deadlock waiting for that context.
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two entries, Guid and CancellationToken. Tracing GetByIdAsync(someId, token): the
            /// arguments become { someId, token } and line up position for position with { Guid,
            /// CancellationToken }.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Fetches one CDN by its Guid and returns the CdnResponseApi wrapped with the HTTP
            /// status and headers that ApiResponse carries.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Queries.GetCdnById.CdnResponseApi>> GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                // Uses ______typeParameters0 rather than the CreateAsync array. The builder
                // separates methods by name and parameter types, so each method needs its own
                // matching array.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters0);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Queries.GetCdnById.CdnResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Three types: the CDN Guid, the credentials command and the token. The Guid comes
            /// first both here and in the argument array below, and moving it in only one place
            /// would misalign the values against their declared types.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Creates credentials under the CDN named by cdnId. Whether each argument goes into
            /// the route, the query or the body is set by the interface declaration that the
            /// builder reads, not by anything in this method.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsResponseApi>> CreateCdnCredentialsAsync(global::System.Guid cdnId, global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // For cdnId X and command C this array is { X, C, token }, matching the order
                // Guid, command, CancellationToken in ______typeParameters1.
                var ______arguments = new object[] { cdnId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateCdnCredentialsAsync", ______typeParameters1);
                // The cast names CreateCdnCredentialsResponseApi, the payload type of this
                // operation. Using another operation's response type here would compile but fail
                // at run time.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids in a row. Because both entries have the same type, the lookup cannot
            /// detect a swap, so the argument order below must follow the interface's parameter
            /// order on its own.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads one credentials entry of one CDN. The first Guid selects the CDN and the
            /// second selects the credentials within it.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById.CdnCredentialsResponseApi>> GetCdnCredentialsByIdAsync(global::System.Guid cdnId, global::System.Guid cdnCrendentialsId, global::System.Threading.CancellationToken cancellationToken)
            {
                // cdnId comes first, then cdnCrendentialsId, as in the parameter list. Exchanging
                // them still compiles and still matches the type array, yet it would send each id
                // where the other belongs.
                var ______arguments = new object[] { cdnId, cdnCrendentialsId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnCredentialsByIdAsync", ______typeParameters2);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById.CdnCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Same types as the public CreateAsync array. The explicit implementation keeps its
            /// own copy, so a change to the interface signature has to be made in both arrays.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit ICdnApi implementation, which is the body any caller holding the interface
            /// type reaches. It performs the same steps as the public CreateAsync.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnResponseApi>> global::Files.Api.Sdk.Apis.ICdnApi.CreateAsync(global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters3);
                // The cast target repeats the interface's declared return type exactly. Task of
                // ApiResponse is a class type and is not variant, so a wrapper of a related
                // payload type would not convert.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Commands.CreateCdn.CreateCdnResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Type array for the explicit GetByIdAsync: a single Guid plus the token, identical in
            /// content to ______typeParameters0.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of GetByIdAsync, reached through ICdnApi. The result carries the CDN
            /// payload along with response metadata.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Queries.GetCdnById.CdnResponseApi>> global::Files.Api.Sdk.Apis.ICdnApi.GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                // The method name string is shared with the public GetByIdAsync, so both forms
                // resolve to the same interface method and build the same request.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters4);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Cdn.Queries.GetCdnById.CdnResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Guid, credentials command and token, mirroring ______typeParameters1 for the
            /// explicit CreateCdnCredentialsAsync.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit interface form of credential creation. The cdnId and command pass through
            /// unchanged, in the order the interface lists them.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsResponseApi>> global::Files.Api.Sdk.Apis.ICdnApi.CreateCdnCredentialsAsync(global::System.Guid cdnId, global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // Builds { cdnId, command, token }. This is the same positional contract as the
                // public form, read by the builder's function by index.
                var ______arguments = new object[] { cdnId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateCdnCredentialsAsync", ______typeParameters5);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials.CreateCdnCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids and a token. As with ______typeParameters2, the lookup cannot tell the two
            /// Guid positions apart, so their order is left to the argument array.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit interface form of the credentials lookup. Interface callers reach this
            /// method, and it awaits the same kind of task as the public version.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById.CdnCredentialsResponseApi>> global::Files.Api.Sdk.Apis.ICdnApi.GetCdnCredentialsByIdAsync(global::System.Guid cdnId, global::System.Guid cdnCrendentialsId, global::System.Threading.CancellationToken cancellationToken)
            {
                // Keeps cdnId ahead of cdnCrendentialsId to match the declared parameter order.
                var ______arguments = new object[] { cdnId, cdnCrendentialsId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnCredentialsByIdAsync", ______typeParameters6);
                // Awaiting after the cast means an HTTP-level failure raised by the request
                // function propagates from this await to the caller.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById.CdnCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Proxy for ICdnConfigurationApi with a single upsert operation, exposed once as a public
        /// method and once as the explicit interface member. Both build the request from the same
        /// method name.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisICdnConfigurationApi
            : global::Files.Api.Sdk.Apis.ICdnConfigurationApi
        {
            /// <summary>
            /// The upsert command type and the token. The command type's namespace segment reads
            /// UpsertStorageConfiguration even though the type is a CDN configuration command, so
            /// the full type name must be kept as written for the lookup to match.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Client shared by both upsert forms. Requests sent through it pick up whatever base
            /// address and handlers the caller configured.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Request builder held for the lifetime of this proxy and used again on each upsert.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Saves both dependencies with no validation, in the same pattern as the other
            /// proxies.
            /// </summary>
            public FilesApiSdkApisICdnConfigurationApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public upsert reached through the concrete class. It sends the command and returns
            /// the UpsertCdnConfigurationResponseApi wrapped in the concrete ApiResponse.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationResponseApi>> UpsertAsync(global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // Two arguments, command then token, in the order the type array lists them.
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpsertAsync", ______typeParameters);
                // Casts to the CDN configuration response wrapper. The storage configuration proxy
                // uses a different response type, so the two casts are not interchangeable.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Separate copy of the same two types for the explicit interface member.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit ICdnConfigurationApi.UpsertAsync, the body reached by interface callers.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationResponseApi>> global::Files.Api.Sdk.Apis.ICdnConfigurationApi.UpsertAsync(global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                // The name "UpsertAsync" and ______typeParameters0 together pick the single upsert
                // method declared on the interface.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpsertAsync", ______typeParameters0);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration.UpsertCdnConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Proxy for IFilesContextApi, the widest of these classes with ten operations. It covers
        /// context creation and lookup, file creation and lookup inside a context, hash and
        /// differential queries that return lists, and per-context reads of storage and CDN
        /// configuration and tokens. Unlike the other proxies, its methods return IApiResponse, the
        /// interface, so each cast names IApiResponse.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisIFilesContextApi
            : global::Files.Api.Sdk.Apis.IFilesContextApi
        {
            /// <summary>
            /// Command type plus token for file-context creation.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Client for all ten operations. A single instance serves both the public and the
            /// explicit forms.
            /// </summary>
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and builder. All twenty methods of this class read these two
            /// members.
            /// </summary>
            public FilesApiSdkApisIFilesContextApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Creates a file context from the command. The result is typed as IApiResponse, so
            /// callers see the interface rather than the concrete wrapper.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextResponseApi>> CreateAsync(global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters);
                // The cast must name IApiResponse here. Casting to Task of ApiResponse would fail
                // if the builder's task is built for the interface-typed return.
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Guid and token for the context lookup by id.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Returns one file context by its Guid.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById.FileContextResponseApi>> GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters0);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById.FileContextResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, file command and token, in that order.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Creates a file inside the context given by fileContextId. The placement of the id
            /// and the command in the request comes from the interface declaration.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileResponseApi>> CreateFileAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // { fileContextId, command, token }: context first, matching the Guid-first type
                // array.
                var ______arguments = new object[] { fileContextId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFileAsync", ______typeParameters1);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids. The context id comes first and the file id second, and the lookup cannot
            /// check which is which.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Looks up one file within one context. Both ids are needed, so a file id paired with
            /// the wrong context id still forms a well-typed call.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>> GetFileByIdAndContextIdAsync(global::System.Guid fileContextId, global::System.Guid fileId, global::System.Threading.CancellationToken cancellationToken)
            {
                // fileContextId before fileId, as the method declares. Reversing them would still
                // match ______typeParameters2.
                var ______arguments = new object[] { fileContextId, fileId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFileByIdAndContextIdAsync", ______typeParameters2);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, hash query object and token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash.GetFilesByContextAndHashesQueryApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Returns the files of a context that match the hashes carried in the query object.
            /// The result is a list of FileResponseApi rather than a single file.
            /// </summary>
            public async Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>> GetFilesByContextAndHashesAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash.GetFilesByContextAndHashesQueryApi query, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, query, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilesByContextAndHashesAsync", ______typeParameters3);
                // The payload sits two generic levels deep, IApiResponse of IList of
                // FileResponseApi. The cast has to match that nesting exactly, since a task of one
                // list type does not convert to a task of another.
                var ______task = (Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, differential query and token. The query type differs from the hash
            /// query, which is what separates this array from ______typeParameters3.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential.GetFilesDifferentialQueryApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Returns a list of files for the context as selected by the differential query. It
            /// shares its result type with the hash query method.
            /// </summary>
            public async Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>> GetDifferentialAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential.GetFilesDifferentialQueryApi query, global::System.Threading.CancellationToken cancellationToken)
            {
                // Same positional layout as the hash query: context id, query, token.
                var ______arguments = new object[] { fileContextId, query, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDifferentialAsync", ______typeParameters4);
                var ______task = (Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// This and the next three arrays are identical, each a single Guid plus a token. Only
            /// the method name string tells the builder which of the four methods to run, so each
            /// string must name its own method.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads the storage configuration attached to a context, keyed by the context's Guid.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration.StorageConfigurationResponseApi>> GetStorageConfigurationByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                // The name string is the sole distinction from the token and CDN reads that
                // follow.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageConfigurationByFileContextIdAsync", ______typeParameters5);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration.StorageConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads the storage token for a context. It has the same argument shape as the
            /// configuration read above.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken.StorageTokenResponseApi>> GetStorageTokenByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                // Uses ______typeParameters6, which has the same content as ______typeParameters5,
                // and relies on the name for selection.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageTokenByFileContextIdAsync", ______typeParameters6);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken.StorageTokenResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads the CDN configuration linked to a context.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration.CdnConfigurationResponseApi>> GetCdnConfigurationByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                // Selected by name among four same-shaped lookups.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnConfigurationByFileContextIdAsync", ______typeParameters7);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration.CdnConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads the CDN token for a context. This is the last of the four single-Guid reads.
            /// </summary>
            public async Task<IApiResponse<global::Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken.CdnTokenResponseApi>> GetCdnTokenByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                // ______typeParameters8 repeats the single-Guid shape. Swapping this name string
                // with one of its siblings would silently call the wrong endpoint.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnTokenByFileContextIdAsync", ______typeParameters8);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken.CdnTokenResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// First of the ten explicit interface arrays, numbered 9 to 18, each mirroring the
            /// public method of the same name.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit IFilesContextApi.CreateAsync, reached when the proxy is used through its
            /// interface.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.CreateAsync(global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters9);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext.CreateFileContextResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Guid and token for the explicit context lookup.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the context lookup by id.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById.FileContextResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters10);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById.FileContextResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, file command and token for the explicit file creation.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of file creation within a context.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.CreateFileAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFileAsync", ______typeParameters11);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Commands.CreateFile.CreateFileResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids and a token for the explicit file lookup. The order of the ids is kept by
            /// the argument array, not by the lookup.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the file lookup within a context.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetFileByIdAndContextIdAsync(global::System.Guid fileContextId, global::System.Guid fileId, global::System.Threading.CancellationToken cancellationToken)
            {
                // fileContextId then fileId, the same order as the public form.
                var ______arguments = new object[] { fileContextId, fileId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFileByIdAndContextIdAsync", ______typeParameters12);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, hash query and token for the explicit hash query.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters13 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash.GetFilesByContextAndHashesQueryApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the hash query, returning a list of files.
            /// </summary>
            async Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetFilesByContextAndHashesAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash.GetFilesByContextAndHashesQueryApi query, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, query, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilesByContextAndHashesAsync", ______typeParameters13);
                var ______task = (Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Context Guid, differential query and token for the explicit differential query.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters14 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential.GetFilesDifferentialQueryApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the differential query.
            /// </summary>
            async Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetDifferentialAsync(global::System.Guid fileContextId, global::Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential.GetFilesDifferentialQueryApi query, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, query, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDifferentialAsync", ______typeParameters14);
                var ______task = (Task<IApiResponse<global::System.Collections.Generic.IList<global::Files.Api.Contracts.V1.Files.Queries.GetFileById.FileResponseApi>>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Start of four identical single-Guid arrays for the explicit context reads, numbered
            /// 15 to 18.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters15 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit storage configuration read, keyed by context id.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration.StorageConfigurationResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetStorageConfigurationByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageConfigurationByFileContextIdAsync", ______typeParameters15);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration.StorageConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters16 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit storage token read.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken.StorageTokenResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetStorageTokenByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageTokenByFileContextIdAsync", ______typeParameters16);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken.StorageTokenResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters17 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit CDN configuration read.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration.CdnConfigurationResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetCdnConfigurationByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnConfigurationByFileContextIdAsync", ______typeParameters17);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration.CdnConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            static readonly global::System.Type[] ______typeParameters18 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit CDN token read, the last member of this proxy.
            /// </summary>
            async Task<IApiResponse<global::Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken.CdnTokenResponseApi>> global::Files.Api.Sdk.Apis.IFilesContextApi.GetCdnTokenByFileContextIdAsync(global::System.Guid fileContextId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { fileContextId, cancellationToken };
                // As with the public form, the name string alone separates this call from the
                // other three single-Guid reads.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCdnTokenByFileContextIdAsync", ______typeParameters18);
                var ______task = (Task<IApiResponse<global::Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken.CdnTokenResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Proxy for IMonitorApi with one operation that takes only a cancellation token and
        /// returns the response body as a string inside ApiResponse.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisIMonitorApi
            : global::Files.Api.Sdk.Apis.IMonitorApi
        {
            /// <summary>
            /// A single entry, CancellationToken, so the argument array below likewise holds just
            /// the token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Client used for the check. Its configured base address decides which service is
            /// probed.
            /// </summary>
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores client and builder, as the other proxies do.
            /// </summary>
            public FilesApiSdkApisIMonitorApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public check. With no payload type, the body comes back as a string in the wrapper.
            /// </summary>
            public async Task<ApiResponse<string>> CheckAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                // The token is the only argument, so the array has length one.
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CheckAsync", ______typeParameters);
                // The cast names ApiResponse of string, matching the check's declared return.
                var ______task = (Task<ApiResponse<string>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// One-entry array for the explicit check.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit IMonitorApi.CheckAsync, the form reached through the interface.
            /// </summary>
            async Task<ApiResponse<string>> global::Files.Api.Sdk.Apis.IMonitorApi.CheckAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                // Shares the "CheckAsync" name with the public form, so both resolve to the same
                // interface method.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CheckAsync", ______typeParameters0);
                var ______task = (Task<ApiResponse<string>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Proxy for IStorageApi, shaped like the CDN proxy: create and fetch a storage, then
        /// create and fetch credentials under a storage id, all returning the concrete ApiResponse.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisIStorageApi
            : global::Files.Api.Sdk.Apis.IStorageApi
        {
            /// <summary>
            /// Storage creation command plus token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Client through which all storage and storage credential requests go.
            /// </summary>
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Keeps both dependencies for all eight methods of this class.
            /// </summary>
            public FilesApiSdkApisIStorageApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public storage creation. It returns the CreateStorageResponseApi in the concrete
            /// wrapper.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageResponseApi>> CreateAsync(global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Guid and token for the storage lookup.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Fetches one storage by id.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Queries.GetStorageById.StorageResponseApi>> GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters0);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Queries.GetStorageById.StorageResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Storage Guid, credentials command and token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Creates credentials under the storage given by storageId.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsResponseApi>> CreateStorageCredentialsAsync(global::System.Guid storageId, global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                // { storageId, command, token }: the id first, matching the type array.
                var ______arguments = new object[] { storageId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateStorageCredentialsAsync", ______typeParameters1);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids and a token. The storage id precedes the credentials id, and the lookup
            /// cannot verify that.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reads one credentials entry of one storage.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById.StorageCredentialsResponseApi>> GetStorageCredentialsByIdAsync(global::System.Guid storageId, global::System.Guid storageCredentialsId, global::System.Threading.CancellationToken cancellationToken)
            {
                // storageId then storageCredentialsId. Exchanging them would still pass the type
                // match.
                var ______arguments = new object[] { storageId, storageCredentialsId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageCredentialsByIdAsync", ______typeParameters2);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById.StorageCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Copy of the creation types for the explicit member.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit IStorageApi.CreateAsync, reached by interface callers.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageResponseApi>> global::Files.Api.Sdk.Apis.IStorageApi.CreateAsync(global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters3);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Commands.CreateStorage.CreateStorageResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Guid and token for the explicit storage lookup.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the storage lookup.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Queries.GetStorageById.StorageResponseApi>> global::Files.Api.Sdk.Apis.IStorageApi.GetByIdAsync(global::System.Guid id, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetByIdAsync", ______typeParameters4);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.Storages.Queries.GetStorageById.StorageResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Storage Guid, credentials command and token for the explicit credential creation.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of credential creation under a storage.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsResponseApi>> global::Files.Api.Sdk.Apis.IStorageApi.CreateStorageCredentialsAsync(global::System.Guid storageId, global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { storageId, command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateStorageCredentialsAsync", ______typeParameters5);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials.CreateStorageCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Two Guids and a token for the explicit credentials lookup.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Guid), typeof(global::System.Guid), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit form of the credentials lookup, using the same argument order as the public
            /// method.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById.StorageCredentialsResponseApi>> global::Files.Api.Sdk.Apis.IStorageApi.GetStorageCredentialsByIdAsync(global::System.Guid storageId, global::System.Guid storageCredentialsId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { storageId, storageCredentialsId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStorageCredentialsByIdAsync", ______typeParameters6);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById.StorageCredentialsResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Proxy for IStorageConfigurationApi with a single upsert, mirroring the CDN configuration
        /// proxy but using storage configuration command and response types.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class FilesApiSdkApisIStorageConfigurationApi
            : global::Files.Api.Sdk.Apis.IStorageConfigurationApi
        {
            /// <summary>
            /// Storage configuration upsert command plus token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Client for the upsert request.
            /// </summary>
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores client and builder.
            /// </summary>
            public FilesApiSdkApisIStorageConfigurationApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Public upsert returning the storage configuration response in the concrete wrapper.
            /// </summary>
            public async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationResponseApi>> UpsertAsync(global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpsertAsync", ______typeParameters);
                // Casts to the storage configuration response wrapper, which differs from the CDN
                // configuration wrapper.
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationResponseApi>>)______func(Client, ______arguments);
                return await ______task.ConfigureAwait(false);
            }

            /// <summary>
            /// Separate array for the explicit upsert with the same two types.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationCommandApi), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit IStorageConfigurationApi.UpsertAsync, the last proxy member. It is the form
            /// interface callers reach.
            /// </summary>
            async Task<ApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationResponseApi>> global::Files.Api.Sdk.Apis.IStorageConfigurationApi.UpsertAsync(global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationCommandApi command, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { command, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpsertAsync", ______typeParameters0);
                var ______task = (Task<ApiResponse<global::Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration.UpsertStorageConfigurationResponseApi>>)______func(Client, ______arguments);
                // Awaits without capturing the caller's context, like every method in this file.
                return await ______task.ConfigureAwait(false);
            }
        }
    }
}
#pragma warning restore
