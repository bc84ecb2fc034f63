// Stand-in for the Blazored.FluentValidation package, which is not served here: placed inside an EditForm, it
// validates the form's model with its FluentValidation validator and puts the messages on the EditContext.
using System.Collections.Concurrent;
using System.Reflection;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    // Validator type found by scanning assemblies, per model type (null: none exists).
    private static readonly ConcurrentDictionary<Type, Type?> ScannedValidatorTypes = new();

    private EditContext? _editContext;
    private ValidationMessageStore? _messages;
    private IValidator? _validator;

    [CascadingParameter]
    private EditContext? CurrentEditContext { get; set; }

    [Inject]
    private IServiceProvider ServiceProvider { get; set; } = default!;

    /// <summary>Validates the whole model, shows its messages and returns whether it is valid.</summary>
    public bool Validate()
    {
        var context = RequireEditContext();
        if (_validator is null)
            return true;

        var result = _validator.Validate(new ValidationContext<object>(context.Model));
        ShowAll(context, result);
        return result.IsValid;
    }

    /// <summary>Validates the whole model (async rules included), shows its messages and returns whether it is valid.</summary>
    public async Task<bool> ValidateAsync()
    {
        var context = RequireEditContext();
        if (_validator is null)
            return true;

        var result = await _validator.ValidateAsync(new ValidationContext<object>(context.Model));
        ShowAll(context, result);
        return result.IsValid;
    }

    protected override void OnParametersSet()
    {
        if (CurrentEditContext is null)
            throw new InvalidOperationException(
                $"{nameof(FluentValidationValidator)} needs a cascading EditContext: place it inside an EditForm.");

        if (ReferenceEquals(CurrentEditContext, _editContext))
            return;

        Detach();
        _editContext = CurrentEditContext;
        _messages = new ValidationMessageStore(_editContext);
        _validator = FindValidator(_editContext.Model.GetType());
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
    }

    public void Dispose()
    {
        Detach();
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e) => Validate();

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (_editContext is null || _messages is null || _validator is null)
            return;

        var result = _validator.Validate(new ValidationContext<object>(_editContext.Model));
        _messages.Clear(e.FieldIdentifier);
        foreach (var failure in result.Errors)
        {
            if (ToFieldIdentifier(_editContext.Model, failure.PropertyName).Equals(e.FieldIdentifier))
                _messages.Add(e.FieldIdentifier, failure.ErrorMessage);
        }

        _editContext.NotifyValidationStateChanged();
    }

    private void ShowAll(EditContext context, ValidationResult result)
    {
        _messages!.Clear();
        foreach (var failure in result.Errors)
            _messages.Add(ToFieldIdentifier(context.Model, failure.PropertyName), failure.ErrorMessage);
        context.NotifyValidationStateChanged();
    }

    private EditContext RequireEditContext() =>
        _editContext ?? throw new InvalidOperationException(
            $"{nameof(FluentValidationValidator)} has not been rendered inside an EditForm yet.");

    private void Detach()
    {
        if (_editContext is null)
            return;

        _editContext.OnValidationRequested -= OnValidationRequested;
        _editContext.OnFieldChanged -= OnFieldChanged;
        _messages?.Clear();
        _editContext.NotifyValidationStateChanged();
        _editContext = null;
        _messages = null;
        _validator = null;
    }

    // IValidator<TModel> from the service provider, else an AbstractValidator<TModel> with a parameterless
    // constructor from the model's assembly or another loaded assembly; null when there is none.
    private IValidator? FindValidator(Type modelType)
    {
        var validatorInterface = typeof(IValidator<>).MakeGenericType(modelType);
        if (ServiceProvider.GetService(validatorInterface) is IValidator registered)
            return registered;

        var validatorType = ScannedValidatorTypes.GetOrAdd(modelType, type =>
        {
            var wanted = typeof(IValidator<>).MakeGenericType(type);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != type.Assembly && !a.IsDynamic)
                .Prepend(type.Assembly);
            foreach (var assembly in assemblies)
            {
                var found = LoadableTypes(assembly).FirstOrDefault(t =>
                    t is { IsClass: true, IsAbstract: false, ContainsGenericParameters: false }
                    && wanted.IsAssignableFrom(t)
                    && t.GetConstructor(Type.EmptyTypes) is not null);
                if (found is not null)
                    return found;
            }

            return null;
        });

        return validatorType is null ? null : (IValidator)Activator.CreateInstance(validatorType)!;
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t is not null)!;
        }
    }

    // Maps a FluentValidation property path ("Name", "Request.NewPassword") to the object and property the
    // form's inputs use; a path that cannot be followed stays on the root model.
    private static FieldIdentifier ToFieldIdentifier(object model, string propertyPath)
    {
        if (string.IsNullOrEmpty(propertyPath))
            return new FieldIdentifier(model, string.Empty);

        var owner = model;
        var segments = propertyPath.Split('.');
        for (var i = 0; i < segments.Length - 1; i++)
        {
            var next = owner.GetType().GetProperty(segments[i], BindingFlags.Public | BindingFlags.Instance)?.GetValue(owner);
            if (next is null)
                return new FieldIdentifier(model, propertyPath);
            owner = next;
        }

        return new FieldIdentifier(owner, segments[^1]);
    }
}
