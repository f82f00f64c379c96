/*
 * Holds the integration settings form. On load it fills its bound properties from the stored
 * preferences. It then tries to renew the stored access token with the refresh token, and when
 * renewal returns tokens it looks up the company's name and CNPJ. Connecting opens the browser
 * authorization flow and keeps the returned tokens in Token and the private refresh-token field.
 * Saving rebuilds a whole Preferencias object from the current properties. Choosing sales statuses
 * is handed to SituacoesView, which receives the current token and selection and hands back a new
 * array or null.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Bling.Core;

using FileDialog = Microsoft.Win32.FileDialog;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace BlingConfigurador;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Serves as both the date picker's lower bound (DataInicialPermitida, 1 January 2000) and the
    /// year below which Validar rejects DataInicial.
    /// </summary>
    const int ANO_MINIMO = 2000;

    private string _refreshToken;

    /// <summary>
    /// IDs of the sales statuses chosen for import, in the same double type the status picker
    /// returns; starts empty before preferences are loaded.
    /// </summary>
    double[] _situacoesSelecionadas = [];

    public string Filial { get; set; } = string.Empty;

    public string ArquivoSaida { get; set; } = string.Empty;

    public DateTime DataInicial { get; set; }

    public DateTime DataInicialPermitida { get; } = new(ANO_MINIMO, 1, 1);

    public string SituacoesDescricao { get; private set; } = string.Empty;

    public bool ImportarNotas { get; set; }

    public string? Token { get; private set; }
    /// <summary>
    /// Derived from Token alone, so clearing Token on disconnect turns it false.
    /// </summary>
    public bool Autenticado => !string.IsNullOrEmpty(Token);

    public string? NomeEmpresa { get; private set; } = string.Empty;
    public string? CnpjEmpresa { get; private set; } = string.Empty;

    public MainWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Preferences must load first, because AtualizaToken reads the Token and _refreshToken values
    /// filled in there.
    /// </summary>
    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        CarregaPreferencias();
        await AtualizaToken();
    }

    private void CarregaPreferencias()
    {
        var pref = Preferencias.GetPreferencias();

        Filial = pref.Filial;
        NomeEmpresa = pref.NomeEmpresa;
        CnpjEmpresa = pref.CnpjEmpresa;
        Token = pref.AccessToken;
        _refreshToken = pref.RefreshToken;
        ArquivoSaida = pref.ArquivoCSV;
        DataInicial = pref.DataInicial;

        _situacoesSelecionadas = pref.SituacoesAdicionais;
        SituacoesDescricao = GetSituacoesDescricao(_situacoesSelecionadas);

        // Only PedidoENota shows as checked; any other stored value is written back as
        // ApenasPedido on the next save.
        ImportarNotas = pref.TipoImportacaoVenda == eTipoImportacaoVenda.PedidoENota;
    }

    async Task AtualizaToken()
    {
        // Without both tokens there is nothing to renew, and preferences are not rewritten.
        if (string.IsNullOrEmpty(Token) || string.IsNullOrEmpty(_refreshToken))
            return;

        var newToken = await Bling.Core.Services.Auth.AuthService.RefreshToken(Token, _refreshToken!, false);
        // A null result keeps the old tokens and company data, but preferences are still saved
        // below.
        if (newToken is not null)
        {
            Token = newToken.AccessToken;
            _refreshToken = newToken.RefreshToken;

            await AtualizaNomeEmpresa(Token);
        }

        SalvaPreferencias();
    }

    /// <summary>
    /// Examples: null or [] gives "Nenhuma", [3] gives "1 situação selecionada", and [3, 7, 9]
    /// gives "3 situações selecionadas".
    /// </summary>
    static string GetSituacoesDescricao(double[] situacoes)
    {
        if (situacoes == null || situacoes.Length == 0)
        {
            return "Nenhuma";
        }

        if (situacoes.Length == 1)
        {
            return "1 situação selecionada";
        }

        return $"{situacoes.Length} situações selecionadas";
    }

    void SalvaPreferencias()
    {
        // Builds a fresh object rather than editing the stored one, so every persisted field comes
        // from the window's current state.
        var pref = new Preferencias()
        {
            Filial = Filial,
            AccessToken = Token,
            RefreshToken = _refreshToken,
            NomeEmpresa = NomeEmpresa,
            CnpjEmpresa = CnpjEmpresa,
            ArquivoCSV = ArquivoSaida,
            DataInicial = DataInicial,
            SituacoesAdicionais = _situacoesSelecionadas,
            TipoImportacaoVenda = ImportarNotas ? eTipoImportacaoVenda.PedidoENota : eTipoImportacaoVenda.ApenasPedido
        };

        pref.Salvar();
    }

    /// <summary>
    /// Validation runs before the confirmation prompt, so invalid input is reported without asking
    /// the user anything.
    /// </summary>
    private void Salvar_Click(object sender, RoutedEventArgs e)
    {
        (var validado, var message) = Validar();
        if (!validado)
        {
            MessageBox.Show("Não foi possível salvar as alterações\n\n" + message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        var result = MessageBox.Show("Deseja salvar as alterações na integração?", "Salvar", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.No)
            return;

        SalvaPreferencias();

        MessageBox.Show("Preferências salvar com sucesso!", "Salvo com sucesso", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    (bool valido, string message) Validar()
    {
        // Checks run in order, and only the first failure is reported. For example, an empty
        // Filial together with an empty output file yields only the filial message.
        if (string.IsNullOrWhiteSpace(Filial))
            return (false, "Nome da filial obrigatória");

        if (string.IsNullOrEmpty(Token) || Token.Length < 5)
            return (false, "Token API do Bling inválido");

        if (string.IsNullOrEmpty(ArquivoSaida))
            return (false, "Arquivo de saída obrigatório");

        // Lower-casing the extension makes "Vendas.CSV" pass, while "vendas.txt" or a name with no
        // extension fails.
        if (Path.GetExtension(ArquivoSaida).ToLower() != ".csv")
            return (false, "O arquivo de saída deve ser um arquivo CSV válido");

        if (DataInicial.Year < ANO_MINIMO)
            return (false, "Selecione uma data inicial mais recente");

        if (_situacoesSelecionadas.Length == 0)
            return (false, "Selecione ao menos uma situação de venda para importação");

        return (true, "");
    }

    bool IsNumber(string value)
    {
        return !string.IsNullOrEmpty(value) && int.TryParse(value, out int n);
    }

    private void Procurar_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new SaveFileDialog
        {
            FileName = "VendasBling.csv",
            DefaultExt = ".csv",
            OverwritePrompt = true,
            Filter = "Arquivo CSV|*.csv"
        };

        var result = dlg.ShowDialog();
        // ShowDialog returns bool?, so a cancelled dialog leaves ArquivoSaida unchanged.
        if (result is not true)
            return;

        if (!string.IsNullOrEmpty(dlg.FileName))
        {
            ArquivoSaida = dlg.FileName;
        }
    }

    private void Situacoes_Click(object sender, RoutedEventArgs e)
    {
        var window = new Views.SituacoesView(Token!, _situacoesSelecionadas)
        {
            Owner = this,
        };

        window.ShowDialog();

        // The view leaves its result null when closed without Salvar, so the previous selection is
        // kept.
        _situacoesSelecionadas = window.SituacoesSelecionadasRetorno ?? _situacoesSelecionadas;
        SituacoesDescricao = GetSituacoesDescricao(_situacoesSelecionadas);
    }

    private async void Autenticar_Click(object sender, RoutedEventArgs e)
    {
        var tokens = await Bling.Core.Services.Auth.AuthService.AuthorizeApplication();
        if (tokens is null)
            return;

        // Writes the new tokens straight into the stored preferences; the company name fetched
        // below is only held in the window's properties.
        SalvarTokens(tokens);
        Token = tokens.AccessToken;
        _refreshToken = tokens.RefreshToken;

        await AtualizaNomeEmpresa(Token);
    }

    private void Desconectar_Click(object sender, RoutedEventArgs e)
    {
        var result = MessageBox.Show("Deseja desconectar a aplicação do Bling?", "Desconectar", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.No)
            return;

        // Only the access token is cleared; the refresh token stays in the field and is saved
        // along with the rest.
        Token = null;
        NomeEmpresa = string.Empty;
        CnpjEmpresa = string.Empty;
        SalvaPreferencias();
    }

    private async void Conectar_Click(object sender, RoutedEventArgs e)
    {
        MessageBox.Show("Será aberta uma janela do navegar com as permissões do Bling.\n\nApós a mensagem de sucesso, você poderá retornar a essa janela.", "Conectar", MessageBoxButton.OK, MessageBoxImage.Information);

        // A null result leaves the current connection and stored preferences untouched.
        var tokens = await Bling.Core.Services.Auth.AuthService.AuthorizeApplication();
        if (tokens is null)
            return;

        Token = tokens.AccessToken;
        _refreshToken = tokens.RefreshToken;
        // The company lookup runs before saving, so the name and CNPJ are persisted together with
        // the new tokens.
        await AtualizaNomeEmpresa(Token);
        SalvaPreferencias();
    }

    async Task AtualizaNomeEmpresa(string token)
    {
        var empresaRepository = new Bling.Core.Services.EmpresaDadosBasicos.EmpresaRepository(token, null);
        var empresa = await empresaRepository.GetDadosBasicosAsync();

        // When no company data comes back, both fields become empty strings rather than null.
        NomeEmpresa = empresa?.Nome ?? string.Empty;
        CnpjEmpresa = empresa?.Cnpj ?? string.Empty;
    }

    /// <summary>
    /// Loads the stored preferences and changes only the two token fields, so other persisted
    /// settings keep their stored values instead of the window's.
    /// </summary>
    internal static void SalvarTokens(Bling.Core.Services.Auth.Tokens token)
    {
        var pref = Preferencias.GetPreferencias();
        pref.AccessToken = token.AccessToken;
        pref.RefreshToken = token.RefreshToken;
        pref.Salvar();
    }

    #region INotifyPropertyChanged
#pragma warning disable
    public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        // Copying the delegate to a local first means a handler removed between the null check and
        // the call cannot cause a null dereference.
        var handler = PropertyChanged;
        handler?.Invoke(this, eventArgs);
    }
    #endregion

}
